/*
 * Cell kind for frozen, blocked and empty obstacles, with capitalised name constants and
 * lower-case type constants. The Is checks compare Type against the lower-case ones.
 */
using MatchThree.Grid.Models;

namespace MatchThree.Grid.Models
{
    public class SpecialCell : Cell
    {
        public const string FROZEN = "Frozen";
        public const string BLOCKED = "Blocked";
        public const string EMPTY = "Empty";

        public const string FROZEN_TYPE = "frozen";
        public const string BLOCKED_TYPE = "blocked";
        public const string EMPTY_TYPE = "empty";

        public SpecialCell(string type, int x, int y, int life = 1, int ptsWorth = 100) :
            base(type, x, y, life, ptsWorth) 
        { }

        public bool IsEmpty => Type.Equals(EMPTY_TYPE);
        public bool IsFrozen => Type.Equals(FROZEN_TYPE);

        /// <summary>
        /// True for every special cell, so swap checks treat any live special cell as blocking.
        /// </summary>
        public bool ShouldBlockSwap => true;
        public bool IsBlocker => Type.Equals(BLOCKED_TYPE);
    }
}
