/*
 * Builds foreground frame pieces over a grid padded by one cell on each side, so frame column c
 * maps to model column c-1. Every border position gets an outline piece. An inner position gets a
 * plain frame piece only where its special cell is empty, and null is returned everywhere else.
 * Pieces come from the ObjectPool and go back through ReturnGameObject.
 */
using UnityEngine;
using MatchThree.Behaviours;
using MatchThree.Grid.Models;

namespace MatchThree.Models.Factories{
        public class ForegroundFrameFactory : GridObjectsFactory<PoolableGameObject>{

            private CompoundGrid container;
            private Vector2 objectSize;
            private Vector2 gridStartPosition;
            private int maxCol;
            private int maxRow;

            public ForegroundFrameFactory(CompoundGrid container, Vector2 gridCenter, int maxCol, int maxRow){
                this.container = container;

                objectSize = ObjectPool.Instance.GetCellSize();
                this.gridStartPosition = new Vector2(gridCenter.x - (objectSize.x*maxCol)/2f + objectSize.x/2f,
                    gridCenter.y - (objectSize.y*(maxRow-1))/2f + objectSize.y/2f);
                this.maxCol = maxCol;
                this.maxRow = maxRow;
            }

            public SpecialCell GetSpecialModelAtPosition(int col, int row){
                // Only inner positions map to a model, shifted by one: frame (1,1) reads model
                // (0,0), and border positions return null.
                if(col > 0 && col < maxCol-1 && row > 0 && row < maxRow -1){
                    return this.container.SpecialCellModelsGrid.Grid2D[col-1, row-1];
                }
                return null;
            }

            public override PoolableGameObject CreateGridObject(int column, int row){
                return GetFramePart(column, row);
            }
            private PoolableGameObject GetFramePart(int col, int row){
                Vector2 objectPosition = new Vector2(gridStartPosition.x + col*objectSize.x,
                    gridStartPosition.y + row*objectSize.y);
                        
                bool outOfGrid = col == 0 || col == maxCol - 1 || row == 0 || row == maxRow - 1;
                SpecialCell specialCell = GetSpecialModelAtPosition(col, row);
                PoolableGameObject spawnedFrame = null;
                if((specialCell != null && specialCell.IsEmpty) || outOfGrid){
                    spawnedFrame = ObjectPool.Instance.GetObject(outOfGrid? ObjectPool.ObjectType.CELL_FRAME_OUTLINE: ObjectPool.ObjectType.CELL_FRAME) as PoolableGameObject;
                    spawnedFrame.SetActive(true);
                    spawnedFrame.transform.position = objectPosition;
                }
           
                return spawnedFrame;
            }
            public override void DestroyGridObject(PoolableGameObject obj){
                if(obj == null)
                    return;
                ObjectPool.Instance.ReturnGameObject(obj.gameObject);
            }
        }
}
