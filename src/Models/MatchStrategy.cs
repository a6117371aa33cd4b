/*
 * Packages one way of matching as delegates: a pairwise condition, a per-item matchable test, a
 * walker that returns the next item in a direction, the matcher itself and an optional
 * post-process. GetMatches hands this strategy to the matcher, which can call back into CanMatch,
 * IsMatchable and GetNextInDirection and can read MatchCount and Target. The result then passes
 * through PostProcessMatch. StrategyBounds limits the area that MatchableGrid.Match scans, and
 * IsInterrupted lets the scan stop early. PossibleMatchStrategy adds the swap direction being
 * tried.
 */
using MatchThree.Models;
using MatchThree.Grid.Models;

namespace MatchThree.Models
{
    public class MatchStrategy<T> 
    {
        private Condition cnd;
        private Matches matchingItems;
        private PostProcess matchesPostProcess;
        private NextForMatch NextInDirection;
        private ItemMatchable itemMatchable;
        private StrategyType type;
        private T target;
        private bool cantFailMatch;
        private int matchCount;
        /// <summary>
        /// Starts false and is not reset by this class. Once it is set, MatchableGrid.Match with
        /// this strategy returns right after the first cell it visits, until the flag is set back
        /// to false.
        /// </summary>
        private bool isInterrupted = false;
        private Bounds bounds;

        public MatchStrategy(Condition cnd, Matches matcher, NextForMatch nextItemRetriever, ItemMatchable itemMatchable, int matchCount, StrategyType strategyType, Bounds strategyBounds, T target = default(T), PostProcess matchesPostProcess = null)
        {
            this.cnd = cnd;
            this.matchCount = matchCount;
            this.matchingItems = matcher;
            this.NextInDirection = nextItemRetriever;
            this.itemMatchable = itemMatchable;
            this.type = strategyType;
            this.bounds = strategyBounds; 
            this.matchesPostProcess = matchesPostProcess;
            this.target = target;
        }

        public bool IsInterrupted
        {
            get { return isInterrupted; }
            set { isInterrupted = value; }
        }

        
        public Bounds StrategyBounds => bounds;

        /// <summary>
        /// MatchableGrid.Match treats Min as inclusive and Max as exclusive. Both are Position
        /// references and stay null in a default Bounds.
        /// </summary>
        public struct Bounds
        {
            private Position min;
            private Position max;

            public Position Min
            {
                get { return min; }
                set { min = value; }
            }

            public Position Max
            {
                get { return max; }
                set { max = value; }
            }
        }

        /// <summary>
        /// Holds default(T) when the constructor is not given a target, and it can be replaced
        /// later.
        /// </summary>
        public T Target
        {
            get
            {
                return target;
            }

            set { target = value; }
        }

        public StrategyType Type
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// Wraps an integer id. The constants are what switch statements compare against, and the
        /// static instances are shared ready-made values.
        /// </summary>
        public class StrategyType
        {
            public const int DEFAULT = 0;
            public const int VERTICAL_BOMB = 1;
            public const int HORIZONTAL_BOMB = 2;
            public const int BOTH_AXIS = 3;
            public const int TYPE = 4;
            public const int BOMB = 5;


            private int type;

            public StrategyType(int type)
            {
                this.type = type;
            }
            public int TypeId => type;
            
            public static StrategyType DEFAULT_STRATEGY = new StrategyType(DEFAULT);
            public static StrategyType VERTICAL_BOMB_STRATEGY = new StrategyType(VERTICAL_BOMB);
            public static StrategyType HORIZONTAL_BOMB_STRATEGY = new StrategyType(HORIZONTAL_BOMB);
            public static StrategyType TYPE_STRATEGY = new StrategyType(TYPE);
            public static StrategyType BOMB_STRATEGY = new StrategyType(BOMB);   
            public static StrategyType BOTH_AXIS_STRATEGY = new StrategyType(BOTH_AXIS);

            public override bool Equals(object obj)
            {
                if(obj == null || !(obj is StrategyType))
                {
                    return false;
                }
                            
                if(this == obj)
                {
                    return true;
                }

                // Equality depends on the id alone, so new StrategyType(3) equals
                // BOTH_AXIS_STRATEGY. GetHashCode uses the same id.
                return this.TypeId == (obj as StrategyType).TypeId;
            }

            public override int GetHashCode()
            {
                return type.GetHashCode();
            }
        }

        public bool CantFailMatch => cantFailMatch;

        public int MatchCount => matchCount;

        public bool CanMatch(T item, T withItem)
        {
            return cnd(item, withItem);
        }

        public bool IsMatchable(T item)
        {
            return itemMatchable(item);
        }

        /// <summary>
        /// Runs the matcher on target, then the optional post-process, whose result is returned.
        /// </summary>
        public MatchInfo<T> GetMatches(T target)
        {
            // The matcher receives this strategy so it can use its condition, walker, MatchCount
            // and Target while building the result.
            MatchInfo<T> res = matchingItems(target, this);
            return PostProcessMatch(res);
        }

        public T GetNextInDirection(T target, Direction direction)
        {
            return NextInDirection(target, this, direction);
        }

        /// <summary>
        /// Without a post-process the match is returned unchanged. With one, the post-process's
        /// return value replaces the match.
        /// </summary>
        public MatchInfo<T> PostProcessMatch(MatchInfo<T> match)
        {
            if (matchesPostProcess != null)
            {
                return matchesPostProcess(match);
            }

            return match;
        }

        public delegate bool Condition(T item, T withItem);
        public delegate bool ItemMatchable(T item);
        public delegate MatchInfo<T> Matches(T target, MatchStrategy<T> strategy);
        public delegate MatchInfo<T> PostProcess(MatchInfo<T> match);
        public delegate T NextForMatch(T current, MatchStrategy<T> strategy, Direction direction);
    }

    public class PossibleMatchStrategy<T> : MatchStrategy<T>
    {
        private Direction swapDirection;

        public PossibleMatchStrategy(Condition cnd, Matches matcher, NextForMatch nextItemRetriever, ItemMatchable itemMatchable, int matchCount, StrategyType strategyType, Bounds strategyBounds, Direction swapDirection, T target = default(T), PostProcess matchesPostProcess = null) : 
            base(cnd, matcher, nextItemRetriever, itemMatchable, matchCount, strategyType, strategyBounds, target, matchesPostProcess)
        {
            this.swapDirection = swapDirection;
        }

        /// <summary>
        /// Set once in the constructor, and none of the base matching calls read it.
        /// </summary>
        public Direction SwapDirection => swapDirection;
    }
}
