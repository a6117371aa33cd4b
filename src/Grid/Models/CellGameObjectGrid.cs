using System.Collections.Generic;
using MatchThree.Behaviours;
using MatchThree.Models;
using MatchThree.Models.Factories;
using UnityEngine;

namespace MatchThree.Grid.Models
{
    /// <summary>
    /// View grid for the cells: builds the views through the factory, drops new ones in through
    /// one spawner per column and moves views when their slots are swapped.
    /// </summary>
    public abstract class CellGameObjectGrid : AbstractGridGeneric<CellBehaviour>
    {
        private CellGameObjectsFactory factory;
        private List<CellSpawnerBehaviour> spawners = new List<CellSpawnerBehaviour>();

        protected CellGameObjectGrid(CompoundGrid container, Vector2 gridCenter, int columnCount, int rowCount) : base(container)
        {
            factory = new CellGameObjectsFactory(container, gridCenter, columnCount, rowCount);
            grid = new Grid2D<CellBehaviour>(columnCount, rowCount);
        }

        /// <summary>
        /// The spawners go first, one cell above the top of each column, because every plain view
        /// made below is delivered through them.
        /// </summary>
        public override void Create()
        {
            for (int col = 0; col < grid.Size.X; col++)
            {
                GameObject spawner = ObjectPool.Instance.GetGameObject(ObjectPool.ObjectType.CELL_SPAWNER);
                spawner.transform.position = factory.GetGridColumnTopPosition(col, 0);
                spawner.SetActive(true);
                spawners.Add(spawner.GetComponent<CellSpawnerBehaviour>());
            }

            base.Create();
        }

        /// <summary>
        /// Stored after the factory call, because the factory unbinds the view still in the slot.
        /// </summary>
        public void CreateGridObject(Cell cell)
        {
            grid[cell.X, cell.Y] = factory.CreateGridObject(cell.X, cell.Y);
        }

        /// <summary>
        /// The view is shown by the factory right away but only falls into place when its
        /// column's spawner releases it.
        /// </summary>
        public void SpawnCell(UnityCellBehaviour cellBehaviour, Vector2 to)
        {
            spawners[cellBehaviour.GetX()].DeliverCell(cellBehaviour, to);
        }

        public bool IsSpawningCells()
        {
            return spawners.Exists(spawner => spawner.IsBusy);
        }

        /// <summary>
        /// Both views take each other's slot and travel to it. A swap with a slot that waits for a
        /// refill is a drop and falls; a player's or a delivery piece's swap slides.
        /// </summary>
        public override void SwapElements(Position firstPos, Position secondPos)
        {
            int firstX = firstPos.X, firstY = firstPos.Y, secondX = secondPos.X, secondY = secondPos.Y;
            CellBehaviour first = grid[firstX, firstY];
            CellBehaviour second = grid[secondX, secondY];
            bool isDrop = first.GetModel().NeedsRefresh || second.GetModel().NeedsRefresh;

            base.SwapElements(firstPos, secondPos);

            MoveToSlot(first, secondX, secondY, isDrop);
            MoveToSlot(second, firstX, firstY, isDrop);
        }

        private void MoveToSlot(CellBehaviour cellBehaviour, int col, int row, bool isDrop)
        {
            cellBehaviour.SetX(col);
            cellBehaviour.SetY(row);
            Vector2 to = container.InputGameObjectsGrid.Grid2D[col, row].transform.position;

            if (isDrop)
            {
                cellBehaviour.Fall(to);
            }
            else
            {
                cellBehaviour.Move(to);
            }
        }

        /// <summary>
        /// Pending deliveries are dropped and the spawners go back to the pool with the views.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            foreach (CellSpawnerBehaviour spawner in spawners)
            {
                spawner.Clear();
                ObjectPool.Instance.ReturnGameObject(spawner.gameObject);
            }
            spawners.Clear();
        }

        protected override CellBehaviour CreateItem(int col, int row)
        {
            return factory.CreateGridObject(col, row);
        }

        protected override void DeleteItem(int col, int row)
        {
            factory.DestroyGridObject(grid[col, row]);
        }
    }
}
