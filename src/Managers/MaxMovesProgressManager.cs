/*
 * Adds one to progress for every CellsSwappedEvent published through EventManager, then calls
 * onProgress. Counting starts at construction, because the constructor subscribes.
 */
using System;
using FS.Events;
using MatchThree.Events;

namespace MatchThree.Managers
{
    /// <summary>
    /// Counts one move per successful player swap.
    /// </summary>
    public class MaxMovesProgressManager : LevelProgressManager
    {
        /// <summary>
        /// Kept in a field so that Complete unsubscribes the same delegate that was subscribed.
        /// After Complete, later swaps no longer count.
        /// </summary>
        private Action<CellsSwappedEvent> onCellsSwapped;

        public MaxMovesProgressManager(int maxMoves, Action onProgress) : base(maxMoves, onProgress)
        {
            onCellsSwapped = _ =>
            {
                CurrentProgress++;
                this.onProgress();
            };
            EventManager.Subscribe(onCellsSwapped);
        }

        public override void Complete()
        {
            EventManager.Unsubscribe(onCellsSwapped);
        }
    }
}
