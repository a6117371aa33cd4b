/*
 * Stores a fixed-size two-dimensional grid of items indexed as [column, row], where rows grow
 * upward and columns grow to the right, as GetNextInDirection shows. Callers read and write cells
 * through the indexer, SetElementAt, SwapElements or the live Cells array. They query cells with
 * predicate searches or with directional walks driven by a Direction's Heading. Dimensions are
 * fixed in the constructor, and columnCount and rowCount bound every loop, so coordinates passed
 * in must lie inside that range.
 */
using System.Collections.Generic;
using UnityEngine;
using MatchThree.Models;

namespace MatchThree.Grid.Models
{
    public class Grid2D<T>
    {
        /// <summary>
        /// Predicate used by FindInCells, Find and FindAll to accept or reject an item on its own.
        /// </summary>
        public delegate bool ItemMatches(T item);
        /// <summary>
        /// Predicate that relates a grid item to a separate GridItem supplied by the caller; the
        /// second Find overload uses it.
        /// </summary>
        public delegate bool ComparisonWithTarget(T item, GridItem otherItem);

        private int columnCount;
        private int rowCount;

        /// <summary>
        /// Holds the same column and row counts, packed as X and Y.
        /// </summary>
        private Models.Position size;
        private T[,] cells;

        public Grid2D(int columnCount, int rowCount)
        {
            this.columnCount = columnCount;
            this.rowCount = rowCount;
            this.size = new Models.Position(columnCount, rowCount);
            this.cells = new T[columnCount, rowCount];
        }

        /// <summary>
        /// Returns the backing array itself, so writes through it change this grid directly.
        /// </summary>
        public T[,] Cells
        {
            get
            {
                return cells;
            }
        }

        public Models.Position Size
        {
            get
            {
                return size;
            }
        }

        public T this[int i, int j]
        {
            get
            {
                return cells[i, j];
            }
            set
            {
                cells[i, j] = value;
            }
        }

        /// <summary>
        /// Searches only the list passed in, not this grid, because the parameter hides the cells
        /// field. Returns the first list item the predicate accepts, or default(T) when none does
        /// or the list is empty.
        /// </summary>
        public T FindInCells(List<T> cells, ItemMatches matches)
        {
            for (int i = 0; i < cells.Count; i++)
            {
                T item = cells[i];

                if (matches(item) == true)
                {
                    return item;
                }
            }

            return default(T);
        }

        /// <summary>
        /// Scans row by row from row 0, left to right within each row, and skips null cells.
        /// Returns the first match or default(T). With several matches the result can differ from
        /// the other Find overload, which scans column by column.
        /// </summary>
        public T Find(ItemMatches matches)
        {
            for (int j = 0; j < rowCount; j++)
            {
                for (int i = 0; i < columnCount; i++)
                {
                    T item = cells[i, j];

                    if (item != null && matches(item) == true)
                    {
                        return item;
                    }
                }
            }

            return default(T);
        }

        /// <summary>
        /// Walks column by column, bottom to top, and passes each non-null cell together with
        /// target to cmp. Returns the first item cmp accepts, or default(T).
        /// </summary>
        public T Find(ComparisonWithTarget cmp, GridItem target)
        {
            for (int i = 0; i < columnCount; i++)
            {
                for (int j = 0; j < rowCount; j++)
                {
                    T item = cells[i, j];

                    if (item != null && cmp(item, target) == true)
                    {
                        return item;
                    }
                }
            }

            return default(T);
        }

        /// <summary>
        /// Collects every accepted cell in column-major order. Unlike Find, null cells also reach
        /// the predicate, so the predicate must handle them.
        /// </summary>
        public List<T> FindAll(ItemMatches matches)
        {
            List<T> result = new List<T>();
            
            for (int i = 0; i < columnCount; i++)
            {
                for (int j = 0; j < rowCount; j++)
                {
                    T item = cells[i, j];

                    if (matches(item) == true)
                    {
                        result.Add(item);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Both values are read before either write, so swapping a position with itself leaves that
        /// cell unchanged.
        /// </summary>
        public void SwapElements(Models.Position firstPos, Models.Position secondPos)
        {
            T oldFirst = cells[firstPos.X, firstPos.Y];
            T oldSecond = cells[secondPos.X, secondPos.Y];

            SetElementAt(firstPos.X, firstPos.Y, oldSecond);
            SetElementAt(secondPos.X, secondPos.Y, oldFirst);
        }

        public void SetElementAt(int column, int row, T value)
        {
            cells[column, row] = value;
        }

        /// <summary>
        /// Returns the adjacent cell one step in the given heading. Returns default(T) when that
        /// step would leave the grid or the heading is none of the four known values. For example,
        /// with rowCount 5, row 4 heading up gives default(T), while row 3 gives cells[column, 4].
        /// </summary>
        public T GetNextInDirection(int column, int row, Direction direction)
        {
            switch (direction.Heading)
            {
                case Direction.HEADING_UP:
                    if (row < rowCount - 1)
                    {
                        return cells[column, row + 1];
                    }
                    break;
                case Direction.HEADING_DOWN:
                    if (row > 0)
                    {
                        return cells[column, row - 1];
                    }
                    break;
                case Direction.HEADING_LEFT:
                    if (column > 0)
                    {
                        return cells[column - 1, row];
                    }
                    break;
                case Direction.HEADING_RIGHT:
                    if (column < columnCount - 1)
                    {
                        return cells[column + 1, row];
                    }
                    break;
            }

            return default(T);
        }

        /// <summary>
        /// Returns the cells from the start position to the grid edge in the given heading, with
        /// the starting cell included. For example, column 2 heading right in a five-column grid
        /// yields columns 2, 3 and 4; an unknown heading yields an empty list.
        /// </summary>
        public List<T> GetAllInDirection(int column, int row, Direction direction)
        {
            List<T> valueList = new List<T>();

            switch (direction.Heading)
            {
                case Direction.HEADING_UP:
                    for (int j = row; j < rowCount; j++)
                    {
                        valueList.Add(cells[column, j]);
                    }
                    break;
                case Direction.HEADING_DOWN:
                    for (int j = row; j >= 0; j--)
                    {
                        valueList.Add(cells[column, j]);
                    }
                    break;
                case Direction.HEADING_LEFT:
                    for (int i = column; i >= 0; i--)
                    {
                        valueList.Add(cells[i, row]);
                    }
                    break;
                case Direction.HEADING_RIGHT:
                    for (int i = column; i < columnCount; i++)
                    {
                        valueList.Add(cells[i, row]);
                    }
                    break;
            }

            return valueList;
        }
    }
}
