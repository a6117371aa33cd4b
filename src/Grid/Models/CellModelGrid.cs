/*
 * Keeps a match-three board's cell models in a column-by-row grid, creating and destroying them
 * through a factory built from the given cell types and empty locations. Every swap through this
 * grid rewrites both cells' X/Y and links them as LastSwappedWith before the base grid moves the
 * slots. MakeMove flags a player's two cells and records them with AddMove. The match searches
 * scan a strategy's bounds; unless read-only, each accepted match is appended to LastMatchesInfo
 * and applied to its cells. CanSwap decides which pairs may be swapped.
 */
using System.Collections.Generic;
using MatchThree.Models;
using MatchThree.Models.Factories;
using UnityEngine;
using System;

namespace MatchThree.Grid.Models
{
    public class CellModelGrid : MatchableGrid<Cell>
    {
        /// <summary>
        /// Reused by AllMatches, which clears and refills it, so a returned list is overwritten by
        /// the next AllMatches call.
        /// </summary>
        private List<MatchInfo<Cell>> allMatches = new List<MatchInfo<Cell>>();

        private string[] cellTypes;
        private CellModelsFactory cellModelsFactory;
        /// <summary>
        /// The grid is columnCount wide and rowCount tall, and the factory receives the same
        /// container as the base grid.
        /// </summary>
        public CellModelGrid(string[] cellTypes, List<Position> emptyCellLocations, int columnCount, int rowCount, MatchThree.Models.CompoundGrid container) : base(container)
        {
            this.cellTypes = cellTypes;
            this.cellModelsFactory = new CellModelsFactory(cellTypes, emptyCellLocations, container);
            this.grid = new Grid2D<Cell>(columnCount, rowCount); 
        }


        /// <summary>
        /// The factory builds the cell, then AddElement registers it in the grid; the new cell is
        /// returned to the caller.
        /// </summary>
        public Cell CreateRandomElementAt(int column, int row)
        {
            Cell newGridElement = CreateItem(column, row);           
            AddElement(newGridElement);
            return newGridElement;
        }

        /// <summary>
        /// The cell currently at this slot is handed to the factory for destruction.
        /// </summary>
        public void DeleteElementAt(int column, int row)
        {
            DeleteItem(column, row);
        }

        /// <summary>
        /// Always reports the board as idle.
        /// </summary>
        public override bool IsBoardBusy() => false;

        public override void AddElement(Cell value)
        {
            base.AddElement(value);
        }

        /// <summary>
        /// Coordinates are rewritten before base.SwapElements moves the slots: swapping (2,3) and
        /// (3,3) leaves the cell first at (2,3) with X=3, Y=3.
        /// </summary>
        void SwapCells(Position firstPos, Position secondPos)
        {
            var firstCell = grid[firstPos.X, firstPos.Y]; 
            var secondCell = grid[secondPos.X, secondPos.Y];

            var firstX = firstPos.X;
            var firstY = firstPos.Y;

            firstCell.X = secondPos.X;
            firstCell.Y = secondPos.Y;
            secondCell.X = firstX;
            secondCell.Y = firstY;

            firstCell.LastSwappedWith = secondCell;
            secondCell.LastSwappedWith = firstCell;

            base.SwapElements(firstPos, secondPos);
        }

        /// <summary>
        /// Flags the pair without swapping it; the move is only recorded through AddMove.
        /// </summary>
        public void MakeMove(Position firstPos, Position secondPos)
        {
            var firstCell = grid[firstPos.X, firstPos.Y];
            var secondCell = grid[secondPos.X, secondPos.Y];
            firstCell.MovedByPlayer = true;
            secondCell.MovedByPlayer = true;

            // A colored cell is always triggered; a special, uncolored cell is triggered only when
            // its partner is special too.
            bool bothCellsAreSpecial = firstCell.IsSpecial && secondCell.IsSpecial;

            // if one of the cells is Not special and one is colored OR both cells are special, trigger move           
            firstCell.IsTriggered = firstCell.IsColored || bothCellsAreSpecial;
            secondCell.IsTriggered = secondCell.IsColored || bothCellsAreSpecial;

            List<Cell> movedCells = new List<Cell>();
            // Order is first position, then second.
            movedCells.Add(grid[firstPos.X, firstPos.Y]); movedCells.Add(grid[secondPos.X, secondPos.Y]);
            AddMove(movedCells);
        }

        /// <summary>
        /// Returns y of first element in column that is not null
        /// </summary>
        public int GetMinNonNullInColumn(int colId)
        {
            // Scans from the last row down and keeps overwriting, so it ends on the lowest filled
            // index: with cells at rows 2 and 4 of five, it returns 2. An empty column returns
            // Size.Y - 1.
            int minRow = grid.Size.Y - 1;
            for (int i = minRow; i >= 0; i--)
            {
                if (grid.Cells[colId, i] != null)
                    minRow = i;
            }

            return minRow;
        }

        /// <summary>
        /// Returns y of last element in column that are not null
        /// </summary>
        public int GetMaxNonNullInColumn(int colId)
        {
            // Scans upward and keeps the highest filled index; an empty column returns 0, the same
            // as a column filled only at row 0.
            int maxRow = 0;
            for (int i = maxRow; i < grid.Size.Y; i++)
            {
                if (grid.Cells[colId, i] != null)
                    maxRow = i;
            }

            return maxRow;
        }

        /// <summary>
        /// Routes every swap through SwapCells, which calls the base swap directly, so cell
        /// coordinates and LastSwappedWith stay in step with the slots.
        /// </summary>
        public override void SwapElements(Position firstPos, Position secondPos)
        {
            SwapCells(firstPos, secondPos);
        }

     
        #region CHECK FOR MATCHES METHODS

        /// <summary>
        /// Searches for match for current element using default and tutorial match strategy's
        /// </summary>
        /// <param name="strategy">Strategy used to find matches</param>
        /// <param name="readOnly">If true, found matches are not applied to cells</param>
        public MatchInfo<Cell> NextMatch(MatchStrategy<Cell> strategy, bool readOnly = false)
        {
            // Max is exclusive on both axes; columns are the outer loop, so the first hit is the
            // lowest x, then the lowest y.
            Position min = strategy.StrategyBounds.Min;
            Position max = strategy.StrategyBounds.Max;
            for (int x = min.X; x < max.X; x++)
                for (int y = min.Y; y < max.Y; y++)
                {
                    var cell = grid[x, y];
                    if (cell == null)
                        continue;

                    if (strategy.IsMatchable(cell))
                    {
                        strategy.Target = cell;
                        var matchInfo = strategy.GetMatches(cell);                        

                        if (matchInfo != null)
                            if (!matchInfo.IsDefaultStrategy || matchInfo.Matches.Count > 0)
                            {
                                if (!readOnly)
                                {
                                    LastMatchesInfo.Add(matchInfo);
                                    foreach (var matchedCell in matchInfo.Matches)
                                    {
                                        matchedCell.Match(matchInfo);
                                    }
                                }
                                return matchInfo;
                            }
                    }

                }            
            // A null entry is appended only when the whole scan found nothing.
            LastMatchesInfo.Add(null);
            return null;           
        }

        /// <summary>
        /// Searches for match for current element using default and tutorial match strategy's
        /// </summary>
        /// <param name="strategy">Strategy used to find matches</param>
        /// <param name="readOnly">If true, found matches are not applied to cells</param>
        public List<MatchInfo<Cell>> AllMatches(MatchStrategy<Cell> strategy, bool readOnly = false)
        {
            allMatches.Clear();

            Position min = strategy.StrategyBounds.Min;
            Position max = strategy.StrategyBounds.Max;
            for (int x = min.X; x < max.X; x++)
            for (int y = min.Y; y < max.Y; y++)
            {
                var cell = grid[x,y];
                if (cell == null)
                    continue;

                if (strategy.IsMatchable(cell))
                {
                    strategy.Target = cell;
                    var matchInfo = strategy.GetMatches(cell);

                    // Unlike NextMatch, every strategy's result needs at least one match here.
                    if (matchInfo != null && matchInfo.Matches.Count > 0)
                    {
                        if (!readOnly)
                        {
                            LastMatchesInfo.Add(matchInfo);
                            foreach (var matchedCell in matchInfo.Matches)
                            {
                                matchedCell.Match(matchInfo);
                            }
                        }
                        // Collected even in read-only mode; only LastMatchesInfo and the cells are
                        // left untouched.
                        allMatches.Add(matchInfo);
                    }
                }
            }
            // A null entry is appended after every call, whether or not matches were found.
            LastMatchesInfo.Add(null);
            return allMatches;           
        }

        /// <summary>
        /// Logs the initiator, each matched cell and the strategy's type id.
        /// </summary>
        private void DebugMatch(MatchInfo<Cell> matchInfo)
        {
            Debug.Log("WTF HAPPENED TO " + matchInfo.MatchInitiator);
            Debug.Log("Matched cells: ");

            foreach (var matchedCell in matchInfo.Matches)
            {
                Debug.Log(matchedCell);
            }
            Debug.Log("Strategy type: ");
            Debug.Log(matchInfo.Strategy.Type.TypeId);
        }

        #endregion

        public override bool CanSwap(Position positionOne, Position positionTwo, int swapRange = 1)
        {
            // Both positions must hold cells; there is no null check.
            var firstCell = grid[positionOne.X, positionOne.Y];
            var secondCell = grid[positionTwo.X, positionTwo.Y];

            // A cell that is default or already matched blocks the swap.
            bool isFirstDefault = firstCell.IsDefault || firstCell.IsMatched;
            bool isSecondDefault = secondCell.IsDefault || secondCell.IsMatched;
            

            // The positions must share a row or a column and lie no more than swapRange apart;
            // with 1, (2,3) and (3,3) pass, (2,3) and (3,4) fail.
            bool isCellInSwapRange =
                !(Mathf.Abs(positionOne.X - positionTwo.X) > 0 &&
                  Mathf.Abs(positionOne.Y - positionTwo.Y) > 0) &&
                Mathf.Abs(positionOne.X - positionTwo.X) < swapRange + 1 &&
                Mathf.Abs(positionOne.Y - positionTwo.Y) < swapRange + 1;

            // Colored with colored, or delivery with colored, counts as a color pair.
            var hasColorsToSwap = (firstCell.IsColored && secondCell.IsColored) || (firstCell.IsDelivery && secondCell.IsColored) || (firstCell.IsColored && secondCell.IsDelivery);

            // True only when neither cell is blocked, the positions are in range, they are not
            // both delivery and they are no color pair; a special cell next to a colored one can
            // pass.
            return !isFirstDefault && !isSecondDefault && isCellInSwapRange && !(firstCell.IsDelivery && secondCell.IsDelivery) && !hasColorsToSwap;
        }



      
         
        protected override Cell CreateItem(int col, int row) => cellModelsFactory.CreateGridObject(col, row);
       
        protected override void DeleteItem(int col, int row) => cellModelsFactory.DestroyGridObject(grid[col,row]);

    }

   
}
