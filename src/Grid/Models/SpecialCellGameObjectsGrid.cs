/*
 * Keeps the scene objects for special cells, one slot per column and row. They are built by a
 * CellSpecialObjectsFactory that is given the SpecialCellGrid models. UpdateCell rebuilds one
 * slot, and IsBoardBusy always returns false.
 */
using MatchThree.Behaviours;
using MatchThree.Grid.Matchers;
using MatchThree.Grid.Models;
using MatchThree.Models;
using MatchThree.Models.Factories;
using MatchThree.UI.Behaviours;
using UnityEngine;

namespace MatchThree.Grid.Models
{
    public class SpecialCellGameObjectsGrid : AbstractGridGeneric<UnitySpecialCellBehaviour>
    {
        private CellSpecialObjectsFactory factory;

        public SpecialCellGameObjectsGrid(SpecialCellGrid cellsGrid, Vector2 gridCenter, int columnCount, int rowCount, CompoundGrid container) : base(container)
        {
            factory = new CellSpecialObjectsFactory(cellsGrid, gridCenter, columnCount, rowCount);
            grid = new Grid2D<UnitySpecialCellBehaviour>(columnCount, rowCount);
        }

        public override bool IsBoardBusy()
        {
            return false;
        }

        protected override UnitySpecialCellBehaviour CreateItem(int col, int row)
        {
            return factory.CreateGridObject(col, row);
        }

        public void UpdateCell(int col, int row)
        {
            // Destroys the old object first and then stores a freshly created one, so the slot
            // reflects the factory's view of the cell at the time of the call.
            DeleteItem(col, row);
            grid[col, row] = CreateItem(col, row);
        }

        protected override void DeleteItem(int col, int row)
        {
            factory.DestroyGridObject(grid[col,row]);
        }
    }
}
