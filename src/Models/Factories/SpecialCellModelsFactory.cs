/*
 * Creates special cells for grid positions from a map of special type names to the positions each
 * type occupies, returning null for positions with no special cell.
 */
using System.Collections.Generic;
using System.Linq;
using MatchThree.Grid.Models;
namespace MatchThree.Models.Factories
{
    public class SpecialCellModelsFactory : GridObjectsFactory<SpecialCell>
    {
        private Dictionary<string, List<Position>> specialTypesToPos;
        public SpecialCellModelsFactory(Dictionary<string, List<Position>> specialTypesToPos = null)
        {
            this.specialTypesToPos = specialTypesToPos;
        }
        public override SpecialCell CreateGridObject(int column, int row)
        {
            SpecialCell specialCell = null;
            // A null or empty map yields null for every position. Types are checked in dictionary
            // order and the first one listing the position wins, so a position under two types
            // still gets only one cell.
            if (specialTypesToPos != null && specialTypesToPos.Any())
            {
                foreach (var specialType in specialTypesToPos.Keys)
                {
                    if (specialTypesToPos[specialType].Any(point => point.X == column && point.Y == row))
                    {
                        specialCell = CreateSpecialCell(specialType, column, row);
                        break;
                    }
                }
            }
            return specialCell;
        }
        /// <summary>
        /// The type is lower-cased, so "ABC" and "abc" give the same cell type. Health defaults to
        /// 1 and points to 100.
        /// </summary>
        public SpecialCell CreateSpecialCell(string type, int col, int row, int hp = 1, int pts = 100)
        {
            type = type.ToLower();
            return new SpecialCell(type, col, row, hp, pts);
        }
        /// <summary>
        /// Does nothing, because the factory keeps no state per cell.
        /// </summary>
        public override void DestroyGridObject(SpecialCell obj)
        {
        }
    }
}
