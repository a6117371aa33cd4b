/*
 * Event carrying the matched SpecialCell. The reference is fixed at construction and can only be
 * read afterwards, through MatchedCell.
 */
using FS.Events;
using UnityEngine;
using MatchThree.Grid.Models;

namespace MatchThree.Board.Events
{
    public class SpecialCellMatchedEvent : Event
    {
        private SpecialCell matchedCell;

        public SpecialCellMatchedEvent(SpecialCell matchedCell)
        {
            this.matchedCell = matchedCell;
        }

        public SpecialCell MatchedCell{
            get{ return matchedCell; }
        }
    }
}
