/*
 * Event wrapping one MatchInfo of Cell, stored at construction and returned unchanged by the
 * MatchInfo property; it has no other logic.
 */
using UnityEngine;
using FS.Events;
using MatchThree.Models;
using MatchThree.Grid.Models;

namespace MatchThree.Events
{
	public class CellsMatchedEvent: Event
	{
        private MatchInfo<Cell> matchInfo;

        public CellsMatchedEvent(MatchInfo<Cell> matchInfo)
        {
            this.matchInfo = matchInfo;
        }

        public MatchInfo<Cell> MatchInfo{
            get{ return matchInfo; }
        }
	}
}
