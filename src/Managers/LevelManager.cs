using System.Collections;
using System.Collections.Generic;
using MatchThree.Models;

namespace MatchThree.Managers
{
    /// <summary>
    /// Rules of one level mode. LevelController starts and stops it, and its coroutines run on
    /// LevelController.
    /// </summary>
    public abstract class LevelManager
    {
        public abstract void OnStart();

        public abstract LevelData CurrentLevelData();

        /// <summary>
        /// Extra moves or seconds the level starts with.
        /// </summary>
        public virtual int InitialProgressBonus()
        {
            return 0;
        }

        public abstract void OnStop();

        public abstract IEnumerator OnLevelComplete();

        public abstract void OnQuestsComplete(List<Quest> quests);

        /// <summary>
        /// Runs when moves or time run out.
        /// </summary>
        public abstract IEnumerator OnProgressComplete();

        public abstract bool IsBusy();
    }
}
