/*
 * Drives a repeating tick for timed gameplay through a coroutine. StartTimer caches the wait and
 * the callback and starts the loop, and StopTimer clears the callback and stops it.
 */
using FS.Controllers;
using MatchThree.Controllers.Grid;
using System.Collections;
using UnityEngine;

namespace MatchThree.Controllers
{
    public class TimeController : AbstractController<TimeController>
    {
        public delegate void Tick();

        WaitForSeconds tick;
        public Tick timerTick;
        private Coroutine timerRoutine;

        public void TimerTick()
        {
            timerTick.Invoke();
        }

        public void StartTimer(Tick onTick, int tickRate = 1)
        {
            tick = new WaitForSeconds(tickRate);
            timerTick = onTick;
            timerRoutine = StartCoroutine(Timer());
        }

        public bool ShouldTick()
        {
            // Ticks happen only while the level is unpaused and the board is idle, so pauses and
            // board activity are not counted.
            return !LevelController.Instance.IsPaused 
                    && timerTick != null 
                    && !MatchGridController.Instance.IsBoardBusy();
        }

        public void StopTimer()
        {
            timerTick = null;
            if (timerRoutine != null)
            {
                StopCoroutine(timerRoutine);
                timerRoutine = null;
            }
        }

        IEnumerator Timer()
        {
            // The timer starts with the level, before the board is built in its own Start, so the
            // first check waits a frame.
            yield return null;
            while(true)
            {
                if(ShouldTick())
                {
                    TimerTick();
                    // After each tick the loop waits tickRate seconds plus one more frame before
                    // checking again; with the default of 1, ticks come a little over a second
                    // apart.
                    yield return tick;
                }
                yield return null;
            }
        }
    }
}
