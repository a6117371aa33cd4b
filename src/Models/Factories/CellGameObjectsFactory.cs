/*
 * Creates, places and recycles pooled view objects for the cell models of a CompoundGrid. The
 * constructor computes the first cell's centre and zooms the main camera from it. CreateGridObject
 * takes a view of the model's Type from the ObjectPool, swaps it in for the view previously stored
 * at that spot, and positions it over the input cell there. The factory also computes column top
 * and bottom positions for callers.
 */
using UnityEngine;
using System.Collections.Generic;
using MatchThree.Behaviours;
using MatchThree.Grid.Models;

namespace MatchThree.Models.Factories{

        public class CellGameObjectsFactory : GridObjectsFactory<CellBehaviour>{

            private Dictionary<int, CellBehaviour> goIdToScriptCache = new Dictionary<int, CellBehaviour>();

            private CompoundGrid grid;
            private Vector2 objectSize;
            public Vector2 ObjectSize{
                get{
                    return objectSize;
                }
            }
            private Vector2 gridStartPosition;
            private float spawnOffset;

            public CellGameObjectsFactory(CompoundGrid grid, Vector2 gridCenter, int maxCol, int maxRow, float spawnOffset = 1.5f){
                this.grid = grid;
                this.spawnOffset = spawnOffset;

                this.objectSize = ObjectPool.Instance.GetCellSize();
                this.gridStartPosition = new Vector2(gridCenter.x - (objectSize.x*maxCol)/2f + objectSize.x/2f,
                    gridCenter.y - (objectSize.y*maxRow)/2f + objectSize.y/2f);

                Vector3 gridPosViewPort = Camera.main.WorldToViewportPoint(gridStartPosition);

                // The smaller viewport coordinate of the first cell drives the zoom. With x 0.2
                // and y 0.3, orthographicSize drops by 20%, for example from 5 to 4. On the y path
                // 0.05 is subtracted first, so y 0.25 with x 0.4 also gives a 20% drop.
                if(gridPosViewPort.x < gridPosViewPort.y)
                    Camera.main.orthographicSize -= Camera.main.orthographicSize*gridPosViewPort.x;
                else
                    Camera.main.orthographicSize -= Camera.main.orthographicSize*(gridPosViewPort.y - 0.05f);
                    

            }

            public override CellBehaviour CreateGridObject(int column, int row){
                Cell currentCell = grid.CellModelsGrid.Grid2D[column, row];

                if(currentCell == null)
                    return null;

                UnityCellBehaviour gridObject = ObjectPool.Instance.GetObject(currentCell.Type) as UnityCellBehaviour;
                CellBehaviour replacedObj = grid.CellGameObjectsGrid.Grid2D[column, row];

                // The position is read from the input view at the same spot, so
                // InputGameObjectsGrid must already be filled there.
                Vector3 objectPosition = grid.InputGameObjectsGrid.Grid2D[column, row].transform.position;
                // The view previously stored at this spot is unbound before the new one binds to
                // the model.
                if(replacedObj != null)
                    replacedObj.UnBind();

                gridObject.Bind(currentCell);
                gridObject.SetX(column);
                gridObject.SetY(row);
                gridObject.name = currentCell.Type;

                // Plain cells are handed to SpawnCell with the target position; special cells jump
                // straight there.
                if(currentCell.CellSpecialType.Equals(Cell.SpecialType.NONE))
                    grid.CellGameObjectsGrid.SpawnCell(gridObject, objectPosition);
                else
                    gridObject.transform.position = objectPosition;

                gridObject.SetActive(true);
                
                return gridObject;
            }

            private CellBehaviour GetCellBehaviourFromGO(GameObject go){
                var instanceID = go.GetInstanceID();

                if (goIdToScriptCache.ContainsKey(instanceID)){
                   return goIdToScriptCache[instanceID];
                }

                goIdToScriptCache.Add(go.GetInstanceID(), go.GetComponent<CellBehaviour>());

                return goIdToScriptCache[instanceID];
            }

            /// <summary>
            /// X is the column centre. Y is the input-view y of the column's highest non-null model
            /// plus row+1 cell heights, so row 0 is one cell above it. Example: top at y 3, height
            /// 1 and row 2 give y 6.
            /// </summary>
            public Vector2 GetGridColumnTopPosition(int col, int row){
                int maxRow = this.grid.CellModelsGrid.GetMaxNonNullInColumn(col);
                return new Vector2(gridStartPosition.x + this.objectSize.x*col, this.grid.InputGameObjectsGrid.Grid2D[col, maxRow].transform.position.y + this.objectSize.y*(row+1));
            }

            /// <summary>
            /// Y is the world y of viewport -0.5, half a screen below the bottom edge, whatever the
            /// board's shape.
            /// </summary>
            public Vector2 GetGridColumnBotPosition(int col){
                return new Vector2(gridStartPosition.x + this.objectSize.x*col, 
                    Camera.main.ViewportToWorldPoint(new Vector2(0f, -0.5f)).y);
            }

            /// <summary>
            /// Delegates to Replace on the view already stored at this spot in CellGameObjectsGrid.
            /// </summary>
            public override void ReplaceGridObject(int column, int row){
                grid.CellGameObjectsGrid.Grid2D[column, row].Replace();
            }

            /// <summary>
            /// Null is ignored; otherwise the view is unbound from its model before going back to
            /// the pool.
            /// </summary>
            public override void DestroyGridObject(CellBehaviour cellBehaviour){
                if(cellBehaviour != null){
                    cellBehaviour.UnBind();
                    ObjectPool.Instance.ReturnObject(cellBehaviour as UnityCellBehaviour);
                }
            }

        }
}
