/*
 * Keeps the input layer's InputCellBehaviour scene objects in a grid of the given column and row
 * counts. Each object is created and destroyed through an InputGameObjectsFactory. IsBoardBusy
 * always returns false.
 */
using MatchThree.Grid.Matchers;
using MatchThree.Grid.Models;
using MatchThree.Models;
using MatchThree.Models.Factories;
using MatchThree.UI.Behaviours;
using UnityEngine;

namespace MatchThree.Grid.Models
{
    public class InputGameObjectsGrid : AbstractGridGeneric<InputCellBehaviour>
    {
        private InputGameObjectsFactory factory;

        public InputGameObjectsGrid(Vector2 gridCenter, int columnCount, int rowCount, CompoundGrid container) : base(container)
        {
            // Reads container.InputModelsGrid, so the container must already expose its input
            // model grid when this grid is built. The factory also receives the grid centre and
            // the size.
            factory = new InputGameObjectsFactory(container.InputModelsGrid, gridCenter, columnCount, rowCount);
            grid = new Grid2D<InputCellBehaviour>(columnCount, rowCount);
        }

        public override bool IsBoardBusy()
        {
            return false;
        }

        protected override InputCellBehaviour CreateItem(int col, int row)
        {
            return factory.CreateGridObject(col, row);
        }

        protected override void DeleteItem(int col, int row)
        {
            factory.DestroyGridObject(grid[col,row]);
        }

        public enum StaticGridType
        {
            BACKGROUND,
            FRAME,
            INPUT
        }
    }
}
