using System;

namespace MatchThree.Managers
{
    /// <summary>
    /// Counts progress toward a level's end, in moves made or seconds elapsed.
    /// </summary>
    public abstract class LevelProgressManager
    {
        private float maxProgress;
        protected Action onProgress;

        protected LevelProgressManager(float maxProgress, Action onProgress)
        {
            this.maxProgress = maxProgress;
            this.onProgress = onProgress;
        }

        public float CurrentProgress { get; set; }

        /// <summary>
        /// Percentage used, 0 to 100.
        /// </summary>
        public float Progress { get { return CurrentProgress / maxProgress * 100; } }

        public float Remaining()
        {
            return maxProgress - CurrentProgress;
        }

        public void Refund(float howMany)
        {
            CurrentProgress -= howMany;
        }

        /// <summary>
        /// Stops counting.
        /// </summary>
        public abstract void Complete();
    }
}
