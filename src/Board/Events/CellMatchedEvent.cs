/*
 * Event carrying one matched Cell, set once in the constructor and exposed read-only through
 * MatchedCell.
 */
using UnityEngine;
using FS.Events;
using MatchThree.Grid.Models;

namespace MatchThree.Board.Events
{
	public class CellMatchedEvent: Event
	{
        private Cell matchedCell;

        public CellMatchedEvent(Cell matchedCell)
        {
            this.matchedCell = matchedCell;
        }

        public Cell MatchedCell{
            get{ return matchedCell; }
        }
	}
}
