/*
 * Pools Cell models: new cells come from fixed constructor arguments, and returned cells are
 * cleared before going back to the base pool.
 */
using FS;
using MatchThree.Grid.Models;

namespace MatchThree.Controllers
{
	public class CellPool : Pool<CellPool, Cell>
	{
		protected override Cell CreateObject()
		{
			return new Cell(string.Empty, 0, 0, 1, 10, null);
		}

		public override void ReturnObject(Cell obj)
		{
			obj.Clear();
			base.ReturnObject(obj);
		}
	}
}
