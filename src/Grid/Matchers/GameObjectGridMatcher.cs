/*
 * Base for grid matchers that run a match over one or more frames and then call back once. Match
 * stores the match data and an optional post-match delegate, then hands off to the subclass.
 * OnFrameUpdate, which must be called every frame, invokes that delegate the first time the
 * subclass reports it is not performing, then drops it.
 */
using UnityEngine;
using MatchThree.Grid.Models;
using MatchThree.Models;

namespace MatchThree.Grid.Matchers
{
    /// <summary>
    /// Base grid matcher class for grids that contain GameObjects.
    /// </summary>
    public abstract class GameObjectGridMatcher
    {
        /// <summary>
        /// The constructor always overwrites this initial value; its own default is 0.
        /// </summary>
        private float matchDelay = 1;
        private PostMatch onPostMatch;

        public delegate void PostMatch(MatchInfo<Cell> matchInfo, GameObjectGridMatcher matcher);

        protected MatchInfo<Cell> matchInfo;

        protected bool isPerforming;

        public GameObjectGridMatcher(float matchDelay = 0)
        {
            this.matchDelay = matchDelay;
        }

        public bool IsPerforming
        {
            get
            {
                return IsMatcherPerforming();
            }
        }

        public float MatchDelay
        {
            get
            {
                return matchDelay;
            }
            set
            {
                matchDelay = value;
            }
        }

        public void Match(MatchInfo<Cell> matchInfo, PostMatch onPostMatch = null)
        {
            // A second Match call before the first finishes replaces the pending callback, so the
            // earlier match never gets its callback.
            this.onPostMatch = onPostMatch;
            this.matchInfo = matchInfo;
            Match();
        }

        protected abstract void Match();

        public virtual void OnFrameUpdate()
        {
            if (!IsMatcherPerforming() && onPostMatch != null)
            {
                onPostMatch(matchInfo, this);
                // Cleared after the call so each Match triggers its callback at most once.
                onPostMatch = null;
            }
        }

        public abstract bool IsMatcherPerforming();

        public abstract void Stop();
    }
}
