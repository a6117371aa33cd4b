using System.Collections.Generic;
using MatchThree.Models;

namespace MatchThree.Grid.Models
{
    /// <summary>
    /// A layer that keeps one item per slot in a Grid2D and makes and removes its items through
    /// CreateItem and DeleteItem. Empty slots hold null.
    /// </summary>
    public abstract class AbstractGridGeneric<T> : AbstractGrid where T : class, IGridItem
    {
        protected CompoundGrid container;
        protected Grid2D<T> grid;

        protected AbstractGridGeneric(CompoundGrid container)
        {
            this.container = container;
        }

        public Grid2D<T> Grid2D => grid;

        /// <summary>
        /// X is the column count and Y the row count.
        /// </summary>
        public Position Size()
        {
            return grid.Size;
        }

        public T NextInDirection(int col, int row, Direction direction)
        {
            return grid.GetNextInDirection(col, row, direction);
        }

        public List<T> GetAllInDirection(int col, int row, Direction direction)
        {
            return grid.GetAllInDirection(col, row, direction);
        }

        protected abstract T CreateItem(int col, int row);

        protected abstract void DeleteItem(int col, int row);

        /// <summary>
        /// Each item is stored as soon as it is made, so the model factory's re-roll against
        /// ready-made matches sees the neighbours already placed.
        /// </summary>
        public override void Create()
        {
            for (int col = 0; col < grid.Size.X; col++)
            {
                for (int row = 0; row < grid.Size.Y; row++)
                {
                    grid[col, row] = CreateItem(col, row);
                }
            }
        }

        public override void Clear()
        {
            for (int col = 0; col < grid.Size.X; col++)
            {
                for (int row = 0; row < grid.Size.Y; row++)
                {
                    Remove(col, row);
                }
            }
        }

        /// <summary>
        /// The slot is emptied too, so a view already handed back to the pool is never unbound
        /// again from here.
        /// </summary>
        public void Remove(int col, int row)
        {
            DeleteItem(col, row);
            grid[col, row] = null;
        }

        public virtual void AddElement(T value)
        {
            if (value != null)
            {
                grid[value.GetX(), value.GetY()] = value;
            }
        }

        /// <summary>
        /// Swaps the slots only; items that track their own position update it themselves.
        /// </summary>
        public virtual void SwapElements(Position firstPos, Position secondPos)
        {
            grid.SwapElements(firstPos, secondPos);
        }
    }
}
