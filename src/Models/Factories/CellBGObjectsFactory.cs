/*
 * Builds the checkerboard background tiles behind the board from the ObjectPool. A tile is made
 * only where the CompoundGrid holds a cell model, or a special cell that is a blocker. It is
 * placed from a start position computed once in the constructor and tagged with its column and
 * row, and DestroyGridObject hands it back to the pool.
 */
using UnityEngine;
using MatchThree.Behaviours;
using MatchThree.Grid.Models;

namespace MatchThree.Models.Factories{
        public class CellBGObjectsFactory : GridObjectsFactory<PoolableGameObject>{

            private CompoundGrid grid;
            private Vector2 objectSize;
            private Vector2 gridStartPosition;

            public CellBGObjectsFactory(CompoundGrid container, Vector2 gridCenter, int maxCol, int maxRow){
                this.grid = container;

                objectSize = ObjectPool.Instance.GetCellSize();
                this.gridStartPosition = new Vector2(gridCenter.x - (objectSize.x*maxCol)/2f + objectSize.x/2f,
                    gridCenter.y - (objectSize.y*maxRow)/2f + objectSize.y/2f);
            }
            public override PoolableGameObject CreateGridObject(int column, int row){
                Cell currentGridCell = this.grid.CellModelsGrid.Grid2D[column, row];
                SpecialCell currentSpecialCell = this.grid.SpecialCellModelsGrid.Grid2D[column, row];

                // Null comes back when the cell model is missing and the special cell is either
                // absent or not a blocker, so a blocker alone still gets a tile.
                if(currentGridCell == null)
                    if(currentSpecialCell == null || !currentSpecialCell.IsBlocker)
                        return null;
                
                Vector2 objectPosition = new Vector2(gridStartPosition.x + column*objectSize.x,
                    gridStartPosition.y + row*objectSize.y);

                    ObjectPool.ObjectType bgObjectType = ObjectPool.ObjectType.CELL_BG_DARK;

                    // A tile is light where the column and row have the same parity and dark
                    // otherwise: (0,0) and (1,1) are light, (1,0) is dark.
                    if(column%2 == 0 && row%2==0 || column%2!=0 && row%2!=0){
                        bgObjectType = ObjectPool.ObjectType.CELL_BG_LIGHT;
                    }

                PoolableGameObject gridObject = ObjectPool.Instance.GetObject(bgObjectType) as PoolableGameObject;   
                gridObject.SetActive(true);
                gridObject.transform.position = objectPosition;
                gridObject.SetX(column);
                gridObject.SetY(row);

                return gridObject;
            }

            public override void DestroyGridObject(PoolableGameObject obj){
                ObjectPool.Instance.ReturnObject(obj);
            }

        }
}
