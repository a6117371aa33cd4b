using System.Collections.Generic;
using MatchThree.Models;
using MatchThree.Models.Factories;

namespace MatchThree.Grid.Models 
{
    /// <summary>
    /// Grid of matchable items. It keeps every match found since the last ClearMatchInfo, plus a
    /// stack of moves.
    /// </summary>
    public abstract class MatchableGrid<T> : AbstractGridGeneric<T> where T : MatchableGridItem
    {
        public enum MatchDirection
        {
            VERTICAL,
            HORIZONTAL,
            BOTH,
        }

        protected const string previous_match_count = "prev_match_cnt";
        private List<MatchInfo<T>> matchesInfo = new List<MatchInfo<T>>();
        private List<MatchInfo<T>> defaultMatchesInfo = new List<MatchInfo<T>>();
        private List<List<MatchInfo<T>>> matchesHistory = new List<List<MatchInfo<T>>>();
        private List<List<T>> moves = new List<List<T>>();

        protected MatchableGrid(CompoundGrid container) : base(container)
        {
        }

        public List<MatchInfo<T>> LastMatchesInfo => matchesInfo;

        public List<MatchInfo<T>> DefaultMatchesInfo => defaultMatchesInfo;

        public void AddMove(List<T> itemsMovedThisTurn)
        {
            moves.Add(itemsMovedThisTurn);
        }

        /// <summary>
        /// Returns the newest move, or null when there are none.
        /// </summary>
        public List<T> GetLastMove()
        {
            if (HasMoves())
            {
                return moves[moves.Count - 1];
            }

            return null;
        }

        /// <summary>
        /// Does nothing when there are no moves.
        /// </summary>
        public void RemoveLastMove()
        {
            if (HasMoves())
            {
                moves.RemoveAt(moves.Count - 1);
            }
        }

        public bool HasMoves()
        {
            return moves.Count > 0;
        }

        protected void ClearMatchInfo()
        {
            defaultMatchesInfo.Clear();
            matchesInfo.Clear();
        }
        
        /// <summary>
        /// Scans columns from Min.X up to, but not including, Max.X, and within each column rows
        /// from Min.Y up to, but not including, Max.Y. Every cell in that range must be non-null,
        /// because IsMatchable is called on it directly. Results with no matched items are dropped.
        /// Each kept result goes both into the returned list and into LastMatchesInfo, which keeps
        /// growing across calls until ClearMatchInfo.
        /// </summary>
        public List<MatchInfo<T>> Match(MatchStrategy<T> strategy)
        {
            List<MatchInfo<T>> matches = new List<MatchInfo<T>>();
            
            Position min = strategy.StrategyBounds.Min;
            Position max = strategy.StrategyBounds.Max;

            for (int x = min.X; x < max.X; x++)
            {
                for (int y = min.Y; y < max.Y; y++)
                {
                    T currentItem = grid[x, y];
                    if (currentItem.IsMatchable())
                    {
                        MatchInfo<T> foundMatch = strategy.GetMatches(currentItem);
                        if (foundMatch.Matches.Count > 0)
                        {
                            matchesInfo.Add(foundMatch);
                            matches.Add(foundMatch);
                        }
                    }

                    // Checked for every cell, matchable or not, so an interruption returns the
                    // partial list right away.
                    if (strategy.IsInterrupted)
                    {
                        return matches;
                    }
                }
            }
            
            return matches;
        }
    }
}
