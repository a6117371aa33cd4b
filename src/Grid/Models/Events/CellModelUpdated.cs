/*
 * Event carrying one Cell reference, fixed in the constructor and exposed read-only through the
 * Cell property.
 */
using FS.Events;
using UnityEngine;

namespace MatchThree.Grid.Models.Events
{
    public class CellModelUpdated : Event
    {
        private Cell cell;

        public CellModelUpdated(Cell cell)
        {
            this.cell = cell;
        }

        public Cell Cell{
            get{ return cell; }
        }
    }
}
