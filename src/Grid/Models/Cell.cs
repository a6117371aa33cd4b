using MatchThree.Models;

namespace MatchThree.Grid.Models
{
    /// <summary>
    /// Model of one board cell. Type is a colour name, "default" for an unreachable placeholder,
    /// "colored" for a colour bomb or a delivery piece's type, and doubles as the pool prefab name.
    /// </summary>
    public class Cell : MatchableGridItem
    {
        public const string DEFAULT_TYPE = "default";
        public const string COLORED_TYPE = "colored";

        /// <summary>
        /// The power-up a cell is or will become. The ids equal the StrategyType ids, so a special
        /// type and the strategy that fires it compare by number.
        /// </summary>
        public class SpecialType
        {
            public static SpecialType NONE = new SpecialType(0);
            public static SpecialType VERTICAL_BOMB = new SpecialType(MatchStrategy<Cell>.StrategyType.VERTICAL_BOMB);
            public static SpecialType HORIZONTAL_BOMB = new SpecialType(MatchStrategy<Cell>.StrategyType.HORIZONTAL_BOMB);
            public static SpecialType X_BOMB = new SpecialType(MatchStrategy<Cell>.StrategyType.BOTH_AXIS);
            public static SpecialType TYPE_BOMB = new SpecialType(MatchStrategy<Cell>.StrategyType.TYPE);
            public static SpecialType BOMB = new SpecialType(MatchStrategy<Cell>.StrategyType.BOMB);

            private int type;

            public SpecialType(int type)
            {
                this.type = type;
            }

            public int Type => type;

            public override bool Equals(object obj)
            {
                return obj is SpecialType && ((SpecialType)obj).Type == type;
            }

            public override int GetHashCode()
            {
                return type.GetHashCode();
            }
        }

        private string type;
        private int life;
        private int pointsWorth;
        private SpecialType cellSpecialType;
        private SpecialType cellNextSpecialType = SpecialType.NONE;

        /// <summary>
        /// A null special type means a plain cell.
        /// </summary>
        public Cell(string type, int x, int y, int life = 1, int pointsWorth = 10, SpecialType specialType = null) : base(x, y)
        {
            this.type = type;
            this.life = life;
            this.pointsWorth = pointsWorth;
            this.cellSpecialType = specialType ?? SpecialType.NONE;
        }

        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// Lowered by the views each time the cell is matched.
        /// </summary>
        public int Life
        {
            get { return life; }
            set { life = value; }
        }

        public bool IsAlive => life > 0;

        public int PointsWorth => pointsWorth;

        /// <summary>
        /// The power-up this cell is now.
        /// </summary>
        public SpecialType CellSpecialType
        {
            get { return cellSpecialType; }
            set { cellSpecialType = value; }
        }

        /// <summary>
        /// The power-up that takes this cell's place once its view is matched.
        /// </summary>
        public SpecialType CellNextSpecialType
        {
            get { return cellNextSpecialType; }
            set { cellNextSpecialType = value; }
        }

        /// <summary>
        /// A power-up, not an obstacle: SpecialCell obstacles are never special in this sense.
        /// </summary>
        public bool IsSpecial => !cellSpecialType.Equals(SpecialType.NONE);

        public bool IsColored => COLORED_TYPE.Equals(type);

        public bool IsDefault => DEFAULT_TYPE.Equals(type);

        public bool IsDelivery { get; set; }

        /// <summary>
        /// Set when the model was deleted or destroyed; its slot must be refilled.
        /// </summary>
        public bool IsDirty { get; set; }

        /// <summary>
        /// Refresh refills such a slot, and such a cell never falls into another one.
        /// </summary>
        public bool NeedsRefresh => IsDirty || IsMatched || IsDefault || !IsAlive;

        /// <summary>
        /// A power-up that must fire on the next matching pass.
        /// </summary>
        public bool IsTriggered { get; set; }

        public bool MovedByPlayer { get; set; }

        public override bool IsMatchable()
        {
            return IsAlive && !IsMatched && !IsDefault && !IsDirty;
        }

        /// <summary>
        /// A power-up caught in a match, or in another one's blast, is triggered so it fires too.
        /// A firing bomb was already reset to NONE by its strategy, so it does not fire again.
        /// </summary>
        public override void Match(MatchInfo<Cell> matchInfo)
        {
            this.matchInfo = matchInfo;

            if (IsSpecial)
            {
                IsTriggered = true;
            }
        }

        /// <summary>
        /// Resets the model for reuse.
        /// </summary>
        public void Clear()
        {
            type = string.Empty;
            life = 1;
            matchInfo = null;
            cellSpecialType = SpecialType.NONE;
            cellNextSpecialType = SpecialType.NONE;
            IsDelivery = false;
            IsDirty = false;
            IsTriggered = false;
            MovedByPlayer = false;
            LastSwappedWith = null;
            IsFoldable = true;
        }
    }
}
