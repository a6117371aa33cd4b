/*
 * Scene-side grid of cell behaviours that plays match animations and tracks whether the board can
 * take a swap. StartMatching picks a matcher for the match's strategy type and adds it to
 * runningMatchers. OnFrameUpdate drives every running matcher each frame, and each matcher's
 * completion callback, OnPostMatch, removes it again. While any matcher runs or any cell reports
 * busy, CanSwap refuses and IsBoardBusy reports true. Clear stops the running matchers before
 * clearing the cells.
 */
using System.Collections.Generic;
using MatchThree.Grid.Matchers;
using MatchThree.Grid.Models;
using MatchThree.Models;

namespace MatchThree.Grid.Models
{
    public class MatchableCellGameObjectGrid : CellGameObjectGrid
    {
        private List<GameObjectGridMatcher> runningMatchers = new List<GameObjectGridMatcher>();

        public MatchableCellGameObjectGrid(UnityEngine.Vector2 gridCenter, int columnCount, int rowCount, CompoundGrid container) : base(container, gridCenter, columnCount, rowCount)
        {
        }

        public void HighlightPossibleMatch(MatchInfo<Cell> possibleMatch)
        {
            foreach (Cell match in possibleMatch.Matches)
            {
                grid[match.X, match.Y].Highlight();
            }
        }

        /// <summary>
        /// Ignores both positions and swapRange. A swap is allowed only when no matcher is running
        /// and no cell is busy.
        /// </summary>
        public override bool CanSwap(Position positionOne, Position positionTwo, int swapRange = 1)
        {
            return !IsRunningMatching() && !AreCellsBusy();
        }
        
        public void StartMatching(MatchInfo<Cell> initialMatch)
        {
            StartMatcher(initialMatch);
        }

        public override void Clear()
        {
            // Each running matcher is told to stop while the cells it works on still exist, before
            // base.Clear removes them.
            foreach (GameObjectGridMatcher matcher in runningMatchers)
            {
                matcher.Stop();
            }
            
            base.Clear();
        }
        
        public override void OnFrameUpdate()
        {
            if (IsRunningMatching())
            {
                // I should run from end to start here because if during a running matcher the list to update gets modified
                // it would trigger an exception, an alternative would be to lock the update until all the matchers are updated
                for (int i = runningMatchers.Count - 1; i >= 0; i--)
                {
                    runningMatchers[i].OnFrameUpdate();
                }
            }
        }

        
        private void StartMatcher(MatchInfo<Cell> match)
        {
            
            GameObjectGridMatcher matcher = null;
            
            // Bomb, both-axis and type strategies get a trail matcher, while DEFAULT or any other
            // id gets the default matcher. For example, a strategy with TypeId 4 (TYPE) runs a
            // TrailGameObjectGridMatcher.
            switch (match.Strategy.Type.TypeId)
            {
                case MatchStrategy<Cell>.StrategyType.VERTICAL_BOMB:
                case MatchStrategy<Cell>.StrategyType.HORIZONTAL_BOMB:
                case MatchStrategy<Cell>.StrategyType.BOTH_AXIS:
                case MatchStrategy<Cell>.StrategyType.TYPE:
                case MatchStrategy<Cell>.StrategyType.BOMB:
                    matcher = new TrailGameObjectGridMatcher(this, 0);
                    break;
                default:
                    matcher = new DefaultGameObjectGridMatcher(this, 0);
                    break;
            }
            // The matcher is added before Match is called, so it already counts as running if it
            // finishes at once and OnPostMatch removes it.
            runningMatchers.Add(matcher);
            matcher.Match(match, OnPostMatch);
        }

        private void OnPostMatch(MatchInfo<Cell> matchInfo, GameObjectGridMatcher matcher)
        {
            runningMatchers.Remove(matcher);
        }

        public bool IsPlayingAnimations()
        {
            // True when grid.Find returns a cell whose behaviour reports it is playing animations.
            return grid.Find(IsCellAnimating) != null;
        }
        
        public override bool IsBoardBusy()
        {
            // IsSpawningCells comes from the base grid, and any one of the three conditions makes
            // the board busy.
            return IsRunningMatching() || AreCellsBusy() || IsSpawningCells();
        }

        public bool IsRunningMatching()
        {
            return runningMatchers.Count > 0;
        }

        public bool IsCellBusy(Behaviours.CellBehaviour cellBehaviour)
        {
            return cellBehaviour.IsBusy;
        }

        public bool IsCellAnimating(Behaviours.CellBehaviour cellBehaviour)
        {
            return cellBehaviour.IsPlayingAnimations();
        }
        
        public bool AreCellsBusy()
        {
            return grid.Find(IsCellBusy) != null;
        }
    }
}
