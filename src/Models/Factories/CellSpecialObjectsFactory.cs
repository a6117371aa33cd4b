/*
 * Makes pooled views for the models in a SpecialCellGrid. CreateGridObject returns null for an
 * empty spot or for a Type the ObjectPool has no object for. Otherwise it positions the pooled
 * view from the model's own X and Y, binds it, and tags it with the requested column and row.
 * DestroyGridObject unbinds non-null views and returns them to the pool.
 */
using UnityEngine;
using MatchThree.Behaviours;
using MatchThree.Grid.Models;

namespace MatchThree.Models.Factories{
        public class CellSpecialObjectsFactory : GridObjectsFactory<UnitySpecialCellBehaviour>{

            private SpecialCellGrid grid;
            private Vector2 objectSize;
            private Vector2 gridStartPosition;

            public CellSpecialObjectsFactory(SpecialCellGrid grid, Vector2 gridCenter, int maxCol, int maxRow){
                this.grid = grid;

                objectSize = ObjectPool.Instance.GetCellSize();
                this.gridStartPosition = new Vector2(gridCenter.x - (objectSize.x*maxCol)/2f + objectSize.x/2f,
                    gridCenter.y - (objectSize.y*maxRow)/2f + objectSize.y/2f);
            }
            public override UnitySpecialCellBehaviour CreateGridObject(int column, int row){
                SpecialCell specialCell = this.grid.Grid2D[column, row];
                
                if(specialCell == null)
                    return null;

                if(!ObjectPool.Instance.HasObjectForType(specialCell.Type))
                    return null;

                // Placement uses the model's X and Y rather than the column and row arguments, so
                // the two are expected to agree.
                Vector2 objectPosition = new Vector2(gridStartPosition.x + specialCell.X*objectSize.x,
                    gridStartPosition.y + specialCell.Y*objectSize.y);

                UnitySpecialCellBehaviour gridObject = ObjectPool.Instance.GetObject(specialCell.Type) as UnitySpecialCellBehaviour;

                gridObject.transform.position = objectPosition;
                gridObject.Bind(specialCell);
                gridObject.SetActive(true);
                
                gridObject.SetX(column);
                gridObject.SetY(row);

                return gridObject;
            }

            /// <summary>
            /// Unbinding before pooling detaches the view from its model; null is ignored.
            /// </summary>
            public override void DestroyGridObject(UnitySpecialCellBehaviour obj){
                if(obj != null){
                    obj.UnBind();
                    ObjectPool.Instance.ReturnObject(obj);
                }
            }


        }
}
