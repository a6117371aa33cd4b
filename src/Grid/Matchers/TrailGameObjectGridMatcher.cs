using System.Collections.Generic;
using FS.Events;
using MatchThree.Behaviours;
using MatchThree.Events;
using MatchThree.Grid.Models;
using MatchThree.Models;

namespace MatchThree.Grid.Matchers
{
    /// <summary>
    /// Matcher for power-up matches: a pooled trail picked by the strategy sweeps the matched cells
    /// and matches their views; CellsMatchedEvent fires once every trail is done.
    /// </summary>
    public class TrailGameObjectGridMatcher : GameObjectGridMatcher
    {
        private MatchableCellGameObjectGrid grid;
        private List<TrailBehaviour> trails = new List<TrailBehaviour>();

        public TrailGameObjectGridMatcher(MatchableCellGameObjectGrid grid, float matchDelay) : base(matchDelay)
        {
            this.grid = grid;
        }

        /// <summary>
        /// The X bomb runs a column trail and a row trail, each over the cells on its own line.
        /// </summary>
        protected override void Match()
        {
            isPerforming = true;
            List<Cell> matches = matchInfo.Matches;
            Cell origin = matchInfo.MatchInitiator;

            // A colour trail cannot start without a cell to fly to.
            if (matches.Count == 0)
            {
                return;
            }

            switch (matchInfo.Strategy.Type.TypeId)
            {
                case MatchStrategy<Cell>.StrategyType.VERTICAL_BOMB:
                    StartTrail(ObjectPool.ObjectType.VERTICAL_MATCH_TRAIL, matches, origin);
                    break;
                case MatchStrategy<Cell>.StrategyType.HORIZONTAL_BOMB:
                    StartTrail(ObjectPool.ObjectType.HORIZONTAL_MATCH_TRAIL, matches, origin);
                    break;
                case MatchStrategy<Cell>.StrategyType.BOTH_AXIS:
                    StartTrail(ObjectPool.ObjectType.VERTICAL_MATCH_TRAIL, matches.FindAll(cell => cell.X == origin.X), origin);
                    StartTrail(ObjectPool.ObjectType.HORIZONTAL_MATCH_TRAIL, matches.FindAll(cell => cell.Y == origin.Y), origin);
                    break;
                case MatchStrategy<Cell>.StrategyType.TYPE:
                    StartTrail(ObjectPool.ObjectType.CELL_TYPE_MATCH_TRAIL, matches, origin);
                    break;
                case MatchStrategy<Cell>.StrategyType.BOMB:
                    StartTrail(ObjectPool.ObjectType.BOMB_MATCH_TRAIL, matches, origin);
                    break;
            }
        }

        private void StartTrail(ObjectPool.ObjectType trailType, List<Cell> matches, Cell origin)
        {
            TrailBehaviour trail = ObjectPool.Instance.GetObject(trailType) as TrailBehaviour;
            trail.SetActive(true);
            trail.StartTrail(matches, origin);
            trails.Add(trail);
        }

        /// <summary>
        /// When the last trail stops, the match is reported and the trails go back to the pool.
        /// </summary>
        public override void OnFrameUpdate()
        {
            if (isPerforming && !trails.Exists(trail => trail.IsPerforming()))
            {
                isPerforming = false;
                foreach (TrailBehaviour trail in trails)
                {
                    ObjectPool.Instance.ReturnObject(trail);
                }
                trails.Clear();
                EventManager.FireEvent(new CellsMatchedEvent(matchInfo));
            }

            base.OnFrameUpdate();
        }

        public override bool IsMatcherPerforming()
        {
            return isPerforming;
        }

        /// <summary>
        /// Stopping a trail force-matches the cells it has not reached yet.
        /// </summary>
        public override void Stop()
        {
            foreach (TrailBehaviour trail in trails)
            {
                trail.Stop();
            }
            trails.Clear();
            isPerforming = false;
        }
    }
}
