/*
 * Plays a grid match in one of two ways, chosen by the number of matched cells. Three or fewer
 * cells match at once, and CellsMatchedEvent fires in the same call. Larger matches fold toward
 * the initiating cell by a depth-first walk over adjacent matched cells. The initiator is
 * remembered as foldTarget, and OnFrameUpdate matches it and fires the event once the grid reports
 * no busy cells. isPerforming, which the base class polls to run its post-match callback, stays
 * true for the whole fold.
 */
using FS.Controllers;
using FS.Events;
using MatchThree.Behaviours;
using MatchThree.Controllers;
using MatchThree.Controllers.Grid;
using MatchThree.Events;
using MatchThree.Grid.Models;
using MatchThree.Models;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MatchThree.Grid.Matchers
{
    /// <summary>
    /// Default GameObjectGridMatcher.
    /// </summary>
    public class DefaultGameObjectGridMatcher : GameObjectGridMatcher
    {
        private const float MIN_MATCH_DURATION = .1f;

        private MatchableCellGameObjectGrid grid;

        private float matchStartTime;

        private CellBehaviour foldTarget;

        private bool matchNeedsFolding = true;

        public DefaultGameObjectGridMatcher(MatchableCellGameObjectGrid grid, float matchDelay) : base(matchDelay)
        {
            this.grid = grid;
        }

        protected override void Match()
        {
            isPerforming = true;
            // it will only fold if the match has more than three cells
            matchNeedsFolding = matchInfo.Matches.Count > 3;
            List<Cell> match = matchInfo.Matches;
            if (matchNeedsFolding)
            { 
                FoldMatch(matchInfo.MatchInitiator, match);
            }
            else
            {
                DefaultMatch(match);
                // isPerforming is cleared before the event fires, so the base post-match callback
                // can run on the next OnFrameUpdate.
                isPerforming = false;
                EventManager.FireEvent(new CellsMatchedEvent(matchInfo));
            }
        }

        public override void OnFrameUpdate()
        {
            // fold when we have finished the fold animations of the cells
            if (isPerforming
                && !grid.AreCellsBusy()
                && matchNeedsFolding)
            {
                foldTarget.Match(false);
                EventManager.FireEvent(new CellsMatchedEvent(matchInfo));
                foldTarget = null;
                matchNeedsFolding = false;
                isPerforming = false;
            }

            // Runs after the fold finishes, so the post-match callback sees isPerforming already
            // false and fires in this same frame.
            base.OnFrameUpdate();
        }

        public void DefaultMatch(List<Cell> match)
        {
            for (int i = 0; i < match.Count; ++i)
            {
                Cell cell = match[i];
                // Cell coordinates index Grid2D directly, so every matched cell must lie within
                // the grid bounds.
                CellBehaviour cellBehaviour = grid.Grid2D[cell.X, cell.Y];
                cellBehaviour.Match(false);
            }
        }

        public void FoldMatch(Cell start, List<Cell> matches)
        {
            // The initiator is marked folded before the walk, so its neighbours do not fold it
            // back toward themselves.
            start.Fold();
            FoldAll(start, matches);
        }

        /// <summary>
        /// Depth-first over orthogonal neighbours in the match. Cell.Fold clears
        /// IsFoldable, which stops the recursion from revisiting cells. Each recursive level
        /// overwrites foldTarget, so the initiator is the one left; a folded cell matches when its
        /// fold ends, the initiator in OnFrameUpdate.
        /// </summary>
        private void FoldAll(Cell start, List<Cell> matches)
        {
            List<Cell> foldedCells = new List<Cell>();
            Cell up = matches.FirstOrDefault(cell => cell.X == start.X && cell.Y == start.Y + 1);
            Cell down = matches.FirstOrDefault(cell => cell.X == start.X && cell.Y == start.Y - 1);
            Cell left = matches.FirstOrDefault(cell => cell.X == start.X - 1 && cell.Y == start.Y);
            Cell right = matches.FirstOrDefault(cell => cell.X == start.X + 1 && cell.Y == start.Y);
            if (up != null && up.IsFoldable)
            {
                up.Fold();
                // The deeper walk runs before this level's animations are issued. The cells
                // furthest from the initiator therefore start folding first.
                FoldAll(up, matches);
                foldedCells.Add(up);
            }
            if (down != null && down.IsFoldable)
            {
                down.Fold();
                FoldAll(down, matches);
                foldedCells.Add(down);
            }
            if (left != null && left.IsFoldable)
            {
                left.Fold();
                FoldAll(left, matches);
                foldedCells.Add(left);
            }
            if (right != null && right.IsFoldable)
            {
                right.Fold();
                FoldAll(right, matches);
                foldedCells.Add(right);
            }
            foreach (Cell folded in foldedCells)
            {
                CellBehaviour cellBehaviour = grid.Grid2D[folded.X, folded.Y];
                // Each cell found at this level folds toward the GameObject of the cell it was
                // reached from. Example: in a straight line I-A-B, B folds onto A and A folds onto
                // I.
                cellBehaviour.Fold(grid.Grid2D[start.X, start.Y].gameObject);
            }
            foldTarget = grid.Grid2D[start.X, start.Y];
        }

        public override bool IsMatcherPerforming()
        {
            return isPerforming;
        }

        public override void Stop()
        {
            if (foldTarget != null)
            {
                // Stopping mid-fold forces the pending target to match, passing true rather than
                // the false used when a fold ends normally.
                foldTarget.Match(true);
            }
            isPerforming = false;
        }
    }
}
