/*
 * Keeps the input layer's InputCell models in a two-dimensional grid sized by the column and row
 * counts. Each cell is created and destroyed through an InputCellModelsFactory. IsBoardBusy always
 * returns false.
 */
using MatchThree.Grid.Matchers;
using MatchThree.Grid.Models;
using MatchThree.Models;
using MatchThree.Models.Factories;
using MatchThree.Models.Input;
using MatchThree.UI.Behaviours;

namespace MatchThree.Grid.Models
{
    public class InputCellGrid : AbstractGridGeneric<InputCell>
    {
        private InputCellModelsFactory modelsFactory;

        public InputCellGrid(int columnCount, int rowCount, CompoundGrid container) : base(container)
        {
            modelsFactory = new InputCellModelsFactory();
            grid = new Grid2D<InputCell>(columnCount, rowCount);
        }

        public override bool IsBoardBusy()
        {
            return false;
        }

        protected override InputCell CreateItem(int col, int row)
        {
            return modelsFactory.CreateGridObject(col, row);
        }

        protected override void DeleteItem(int col, int row)
        {
            // Passes whatever item is stored in that slot to the factory. This method leaves the
            // slot itself unchanged.
            modelsFactory.DestroyGridObject(grid[col,row]);
        }
    }
}
