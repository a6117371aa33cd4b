/*
 * Model grid of special cells, created by a SpecialCellModelsFactory from a map of type names to
 * positions. It decides whether two positions may swap from the special cells on them. FreezeCell
 * replaces one slot with a new frozen cell worth 100 points with one life.
 */
using System.Collections.Generic;
using MatchThree.Grid.Models;
using MatchThree.Models;
using MatchThree.Models.Factories;

namespace MatchThree.Grid.Models
{
    public class SpecialCellGrid : AbstractGridGeneric<SpecialCell>
    {
        private SpecialCellModelsFactory factory;

        public SpecialCellGrid(Dictionary<string, List<Position>> specialCellsPositions, int columnCount, int rowCount, CompoundGrid container) : base(container)
        {
            factory = new SpecialCellModelsFactory(specialCellsPositions);
            grid = new Grid2D<SpecialCell>(columnCount, rowCount);
        }

        public override bool IsBoardBusy()
        {
            return false;
        }

        /// <summary>
        /// A position is free when it holds no special cell or its cell is dead. Because
        /// ShouldBlockSwap is always true, the first test never frees a cell on its own. For
        /// example, an empty slot and a live frozen cell give false. swapRange is not used.
        /// </summary>
        public override bool CanSwap(Position positionOne, Position positionTwo, int swapRange = 0)
        {
            SpecialCell one = grid[positionOne.X, positionOne.Y];
            SpecialCell two = grid[positionTwo.X, positionTwo.Y];
            bool isOneFree = one == null;
            bool isTwoFree = two == null;

            if (!isOneFree)
            {
                isOneFree = !one.ShouldBlockSwap || !one.IsAlive;
            }
            
            if (!isTwoFree)
            {
                isTwoFree = !two.ShouldBlockSwap || !two.IsAlive;
            }
            

            return isOneFree && isTwoFree;
        }

        protected override SpecialCell CreateItem(int col, int row)
        {
            return factory.CreateGridObject(col, row);
        }

        public void FreezeCell(int col, int row)
        {
            DeleteItem(col, row);
            AddElement(factory.CreateSpecialCell(SpecialCell.FROZEN, col, row, 1, 100));
        }

        protected override void DeleteItem(int col, int row)
        {
            factory.DestroyGridObject(grid[col,row]);
        }
    }
}
