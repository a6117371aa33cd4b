/*
 * Keeps a grid of pooled objects whose factory is chosen once, from the grid type, in the
 * constructor. The base class creates and removes cells through CreateItem and DeleteItem, which
 * pass each cell straight to that factory.
 */
using UnityEngine;
using MatchThree.Behaviours;
using MatchThree.Models.Factories;

namespace MatchThree.Grid.Models
{
  public class StaticGameObjectsGrid : AbstractGridGeneric<PoolableGameObject>
  {
    public enum StaticGridType { BACKGROUND = 0, FRAME, INPUT }


    private GridObjectsFactory<PoolableGameObject> factory;


    public StaticGameObjectsGrid(  Vector2 gridCenter, int columnCount, int rowCount, 
                            StaticGridType type, MatchThree.Models.CompoundGrid container ) : base(container)
    {
      switch (type)
      {
        case StaticGridType.BACKGROUND:
          // Each factory is built with the same container, centre and size as the grid, so it can
          // place objects at matching cell positions.
          factory = new CellBGObjectsFactory(container, gridCenter, columnCount, rowCount);
          break;

        case StaticGridType.FRAME:
          factory = new GridFrameFactory(container, gridCenter, columnCount, rowCount);
          break;
      }

      // Storage is sized columnCount by rowCount and is indexed as column, then row.
      grid = new Grid2D<PoolableGameObject>(columnCount, rowCount);
    }


    public override bool IsBoardBusy() 
    {
      // Always reports not busy.
      return false;
    }


    protected override PoolableGameObject CreateItem(int col, int row) 
    {
      return factory.CreateGridObject(col, row);
    }


    protected override void DeleteItem(int col, int row) 
    {
      // Hands the object stored in that cell back to the factory.
      factory.DestroyGridObject(grid[col, row]);
    }
  }
}
