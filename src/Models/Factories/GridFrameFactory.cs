/*
 * Builds border frame tiles around the playable cells, using a position space padded by one cell
 * on each side so frame (c,r) reads model (c-1,r-1). For each position on the outer ring or with
 * an empty special cell, it checks the four neighbours and adds a side piece facing every
 * neighbour that has a model. The first piece becomes the returned root, and later pieces are
 * parented under it at local zero. Positions with no neighbouring model return null.
 * DestroyGridObject returns the children and then the root to the pool.
 */
using UnityEngine;
using MatchThree.Behaviours;
using MatchThree.Grid.Models;

namespace MatchThree.Models.Factories{
        public class GridFrameFactory : GridObjectsFactory<PoolableGameObject>{

            private CompoundGrid container;
            private Vector2 objectSize;
            private Vector2 gridStartPosition;
            private int maxCol;
            private int maxRow;

            public GridFrameFactory(CompoundGrid container, Vector2 gridCenter, int maxCol, int maxRow){
                this.container = container;

                objectSize = ObjectPool.Instance.GetCellSize();
                // As in the foreground frame, the y start uses maxRow-1, placing row 0 half a cell
                // higher than a plain centred layout.
                this.gridStartPosition = new Vector2(gridCenter.x - (objectSize.x*maxCol)/2f + objectSize.x/2f,
                    gridCenter.y - (objectSize.y*(maxRow-1))/2f + objectSize.y/2f);
                this.maxCol = maxCol;
                this.maxRow = maxRow;
            }

            public Cell GetModelAtPosition(int col, int row){
                if(col > 0 && col < maxCol-1 && row > 0 && row < maxRow -1){
                    return this.container.CellModelsGrid.Grid2D[col-1, row-1];
                }
                return null;
            }
            public SpecialCell GetSpecialModelAtPosition(int col, int row){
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
                // Neighbours use the same padded lookup, so a neighbour on the outer ring or
                // beyond comes back null and adds no piece.
                Cell leftModel = GetModelAtPosition(col - 1, row);
                Cell rightModel = GetModelAtPosition(col + 1, row);

                Cell topModel = GetModelAtPosition(col, row + 1);
                Cell botModel = GetModelAtPosition(col, row - 1);

                SpecialCell specialCell = GetSpecialModelAtPosition(col, row);

                PoolableGameObject gridObject = null;

                // Frames are built only where the special cell is empty or the position is on the
                // outer ring; every other inner position returns null.
                if(specialCell != null && specialCell.IsEmpty || !(col > 0 && col < maxCol - 1 && row > 0 && row < maxRow - 1)){
                    CreateFramePart(col, row, Direction.LEFT, ObjectPool.ObjectType.CELL_FRAME_LEFT, ref gridObject, leftModel);
                    CreateFramePart(col, row, Direction.RIGHT, ObjectPool.ObjectType.CELL_FRAME_RIGHT, ref gridObject, rightModel);
                    CreateFramePart(col, row, Direction.UP, ObjectPool.ObjectType.CELL_FRAME_TOP, ref gridObject, topModel);
                    CreateFramePart(col, row, Direction.DOWN, ObjectPool.ObjectType.CELL_FRAME_BOT, ref gridObject, botModel);

                    if(gridObject != null){
                        gridObject.SetActive(true);
                        gridObject.transform.position = objectPosition;
                        gridObject.SetX(col);
                        gridObject.SetY(row);
                    }
                }

                return gridObject;
            }

            private PoolableGameObject CreateFramePart(int col, int row, Direction direction, ObjectPool.ObjectType frameType, ref PoolableGameObject currentFrame, Cell cellInDirection){
                // Edge guards: no left piece at column 0 and no bottom piece at row 0, and
                // likewise no right piece at maxCol and no top piece at maxRow.
                if(col == maxCol && direction == Direction.RIGHT || col == 0 && direction == Direction.LEFT){
                    return currentFrame;
                }
                if(row == maxRow && direction == Direction.UP || row == 0 && direction == Direction.DOWN){
                    return currentFrame;
                }

                if(cellInDirection != null){
                    // The first existing neighbour's piece becomes the root, activated later by
                    // GetFramePart. Each later piece is activated here and parented under the root
                    // at local position zero, so all pieces share the root's place.
                    if(currentFrame == null){
                        currentFrame = ObjectPool.Instance.GetObject(frameType) as PoolableGameObject;
                    }
                    else{
						PoolableGameObject framePart = ObjectPool.Instance.GetObject(frameType) as PoolableGameObject;
						framePart.SetActive(true);
						framePart.transform.parent = currentFrame.transform;
                        framePart.transform.localPosition = Vector2.zero;
                    }
                }

                return currentFrame;
            }
            public override void DestroyGridObject(PoolableGameObject obj){
                if(obj == null)
                    return;
                // Child pieces go back to the pool first, then DetachChildren unparents them so
                // the root is returned alone.
                foreach(Transform child in obj.transform){
                    ObjectPool.Instance.ReturnGameObject(child.gameObject);
                }
                obj.transform.DetachChildren();
                ObjectPool.Instance.ReturnGameObject(obj.gameObject);
            }
        }
}
