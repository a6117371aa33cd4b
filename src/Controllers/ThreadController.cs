/*
 * Owns a single AsyncMatcher for the whole session: Awake creates and starts it, and the object
 * survives scene loads. Match requests, match checks, tick-time updates and the grid reference are
 * all forwarded to it. CleanUp pauses and clears the matcher between levels, while stopping it
 * happens only when the application quits.
 */
using FS.Controllers;
using MatchThree.Managers;
using MatchThree.Models;
using MatchThree.Grid.Models;
using UnityEngine;

namespace MatchThree.Controllers
{
    public class ThreadController : AbstractController<ThreadController>
    {
        private AsyncMatcher asyncMatcher;
        public CompoundGrid Grid
        {
            get
            {
                return asyncMatcher.Grid;
            }

            set
            {
                asyncMatcher.Grid = value;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            asyncMatcher = new AsyncMatcher();
            asyncMatcher.Start();

            DontDestroyOnLoad(this);
        }

        public void UpdateTickTime()
        {
            asyncMatcher.UpdateTickTime();
        }

        /// <summary>
        /// Passes the callback, optional target cell and delay flag through unchanged; the result
        /// arrives through the callback rather than a return value.
        /// </summary>
        public void DefaultMatchAsync(AsyncMatcher.MatchTask.PostMatchCallback callback, Cell target = null, bool shouldDelay = true)
        {
            asyncMatcher.DefaultMatch(callback, target, shouldDelay);
        }

        public void PowerUpMatchAsync(AsyncMatcher.MatchTask.PostMatchCallback callback, Cell.SpecialType powerUpType, Cell target = null)
        {
            asyncMatcher.PowerUpMatch(callback, powerUpType, target);
        }

        public bool HasMatches(Cell target, int howMany = 1) {
            return asyncMatcher.HasMatches(target, howMany);
        }

        public void CleanUp()
        {
            asyncMatcher.Pause();
            asyncMatcher.CleanUp();
        }

        void OnApplicationQuit()
        {
            asyncMatcher.Stop();
        }
    }
}
