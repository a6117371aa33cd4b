/*
 * Result of one match: the strategy that produced it, the item that started it and the matched
 * items. The list is stored exactly as it was passed in.
 */
using System;
using System.Collections.Generic;

namespace MatchThree.Models
{
    public class MatchInfo<T>
    {
        private MatchStrategy<T> strategy;
        private List<T> matches;
        private T matchInitiator;
        public MatchInfo(MatchStrategy<T> strategy, T matchInitiator, List<T> matches)
        {
            this.strategy = strategy;
            this.matchInitiator = matchInitiator;
            this.matches = matches;
        }

        /// <summary>
        /// Compares with StrategyType.Equals, so any type with id 0 counts as default, not only the
        /// shared instance. A null strategy throws.
        /// </summary>
        public bool IsDefaultStrategy => strategy.Type.Equals(MatchStrategy<T>.StrategyType.DEFAULT_STRATEGY);

        public MatchStrategy<T> Strategy => strategy;

        public List<T> Matches => matches;

        public T MatchInitiator
        {
            get
            {
                return matchInitiator;
            }

            set { matchInitiator = value; }
        }
    }

    
}
