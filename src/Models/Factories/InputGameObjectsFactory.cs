/*
 * Provides pooled input-cell views for an InputCellGrid. The constructor computes the centre of
 * cell (0,0). CreateGridObject takes an INPUT_CELL object from the ObjectPool, places it by column
 * and row, and binds it to the matching model, and DestroyGridObject returns it to the pool.
 */
using MatchThree.UI.Behaviours;
using MatchThree.Grid.Models;
using UnityEngine;

namespace MatchThree.Models.Factories
{
    public class InputGameObjectsFactory : GridObjectsFactory<InputCellBehaviour>
    {
        private Vector2 objectSize;
        private Vector2 gridStartPosition;
        private InputCellGrid grid;

        public InputGameObjectsFactory(InputCellGrid grid, Vector2 gridCenter, int maxCol, int maxRow)
        {
            this.grid = grid;

            objectSize = ObjectPool.Instance.GetCellSize();
            // The centre of cell (0,0) lies half the grid's span back from the centre plus half a
            // cell: width 1, maxCol 8 and centre x 0 give 0 - 4 + 0.5 = -3.5.
            this.gridStartPosition = new Vector2(gridCenter.x - (objectSize.x * maxCol) / 2f + objectSize.x / 2f,
                                                 gridCenter.y - (objectSize.y * maxRow) / 2f + objectSize.y / 2f);
        }

        public override InputCellBehaviour CreateGridObject(int column, int row)
        {
            Vector2 objectPosition = new Vector2(gridStartPosition.x + column * objectSize.x,
                                                 gridStartPosition.y + row * objectSize.y);

            var gridObject = ObjectPool.Instance.GetObject(ObjectPool.ObjectType.INPUT_CELL) as InputCellBehaviour;
            gridObject.SetActive(true);
            gridObject.transform.position = objectPosition;
            // Binding reads the model at the same column and row from the grid.
            gridObject.Bind(this.grid.Grid2D[column, row]);

            return gridObject;
        }

        public override void DestroyGridObject(InputCellBehaviour obj)
        {
            ObjectPool.Instance.ReturnObject(obj);
        }
    }
}
