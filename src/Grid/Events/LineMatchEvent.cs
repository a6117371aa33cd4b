/*
 * Event describing a line match: a MatchableGrid of Cell MatchDirection plus the list of Cells in
 * that line, both stored as given at construction.
 */
using FS.Events;
using UnityEngine;
using MatchThree.Grid.Models;
using System.Collections.Generic;

namespace MatchThree.Grid.Events
{
    public class LineMatchEvent: Event
    {
        private MatchableGrid<Cell>.MatchDirection lineMatchDirection;
        private List<Cell> cellsInLine;

        /// <summary>
        /// The list is kept by reference, not copied.
        /// </summary>
        public LineMatchEvent(MatchableGrid<Cell>.MatchDirection lineMatchDirection, List<Cell> cellsInLine)
        {
            this.cellsInLine = cellsInLine;
            this.lineMatchDirection = lineMatchDirection;
        }

        public MatchableGrid<Cell>.MatchDirection LineMatchDirection{
            get{ return lineMatchDirection; }
        }

        public List<Cell> CellsInLine{
            get{ return cellsInLine; }
        }
    }
}
