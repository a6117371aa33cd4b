using System;
using MatchThree.Controllers;

namespace MatchThree.Managers
{
    /// <summary>
    /// Counts one second per TimeController tick, which skips pauses and a busy board.
    /// </summary>
    public class TimedProgressManager : LevelProgressManager
    {
        public TimedProgressManager(int seconds, Action onProgress) : base(seconds, onProgress)
        {
            TimeController.Instance.StartTimer(() =>
            {
                CurrentProgress++;
                this.onProgress();
            }, 1);
        }

        public override void Complete()
        {
            TimeController.Instance.StopTimer();
        }
    }
}
