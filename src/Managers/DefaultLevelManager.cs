/*
 * Runs a numbered story level. OnStart reads the current level, loads its quests and progress
 * data, and subscribes to quest completion. Any QuestsCompletedEvent starts OnLevelComplete. That
 * routine blocks input and waits for the board, then turns the remaining progress into bonus
 * power-ups. The completion panel, analytics event and input release come from ShowCompletePanel,
 * which is handed on to the power-up spawner. If progress runs out first with quests open, the
 * failed panel is shown.
 */
using FS.Controllers;
using FS.Events;
using MatchThree.Controllers;
using System.Collections;
using UnityEngine;
using MatchThree.Events;
using MatchThree.Controllers.Grid;
using MatchThree.UI;
using System.Collections.Generic;
using MatchThree.Models;
using UnityEngine.Analytics;

namespace MatchThree.Managers
{
    public class DefaultLevelManager : LevelManager
    {
        public const int ENDLESS_MODE_UNLOCK_LEVEL = 9;
        private System.Action<QuestsCompletedEvent> onQuestsComplete;

        private const int minPowerUpSpawnCount = 5;
        private const int explosionsPerCycle = 2;
        private const float spawnDelay = .3f;
        private int currentLevel;

        public int CurrentLevel
        {
            get
            {
                return currentLevel;
            }
        }

        private int goldEarnedThisLevel;

        public override void OnStart()
        {
            currentLevel = GameDataController.Instance.GetCurrentLevel();
            onQuestsComplete = (evnt) => { OnQuestsComplete(evnt.Quests); };
            QuestsController.Instance.Initialize(LevelDataController.Instance.GetQuests(currentLevel));
            ProgressController.Instance.Initialize(CurrentLevelData());
            EventManager.Subscribe(onQuestsComplete);
        }

        public override LevelData CurrentLevelData()
        {
            // Level data is cached in ObjectTransferController under a per-level key, for example
            // "default7" for level 7. Later calls reuse the stored object instead of rebuilding
            // it.
            string key = "default" + currentLevel;
            LevelData data = ObjectTransferController.Instance.GetObject(key) as LevelData;
            if (data == null)
            {
                data = LevelDataController.Instance.GetLevelData(currentLevel);
                ObjectTransferController.Instance.PutObject(key, data);
            }
            return data;
        }

        public override int InitialProgressBonus()
        {
            // Levels above 100 start with a bonus of 10; lower levels use the base value.
            if (currentLevel > 100)
            {
                return 10;
            }
            return base.InitialProgressBonus();
        }

        public override void OnStop()
        {
            EventManager.Unsubscribe(onQuestsComplete);
            System.GC.Collect();
        }

        public override IEnumerator OnLevelComplete()
        {
            // Input stays blocked from here until ShowCompletePanel runs at the end of the
            // power-up spawn.
            InputController.Instance.IgnoreInput = true;
            LevelController.Instance.LevelComplete();
            InfoTextController.Instance.MainAlert("Level Complete!");
            while (MatchGridController.Instance.Grid.IsCompoundBoardBusy())
            {
                yield return null;
            }
            // RemainingProgress is a float, so the ratio keeps its fraction: remaining 10 over 4
            // power-ups gives 2.5, adding floor(4*2.5)=10 progress. A count of zero gives NaN.
            int bonusPowerUpsToSpawn = ProgressController.Instance.RemainingProgressToPowerUpCount;
            float ratio = ProgressController.Instance.RemainingProgress / bonusPowerUpsToSpawn;
            ProgressController.Instance.AddProgress(Mathf.FloorToInt(bonusPowerUpsToSpawn * ratio));
            LevelController.Instance.StartCoroutine(
                  MatchGridController.Instance.SpawnRandomPowerUp(
                      bonusPowerUpsToSpawn, 3, ShowCompletePanel()));
        }

        private IEnumerator ShowCompletePanel()
        {
            LevelController.Instance.IsPaused = true;
            Analytics.CustomEvent("LevelCompleted", new Dictionary<string, object>
                {
                    { "level_id", currentLevel },
                    { "user_id",  GameDataController.Instance.PlayerPlayFabID }
                });
            LevelController.Instance.SetLevelCompletedPanelActive(true);
            // Releases the input block set in OnLevelComplete.
            InputController.Instance.IgnoreInput = false;
            yield return null;
        }

        public override void OnQuestsComplete(List<Quest> quests)
        {
            // Starts completion on every QuestsCompletedEvent, with no AreQuestsCompleted check
            // here.
            LevelController.Instance.StartCoroutine(OnLevelComplete());
        }

        public override IEnumerator OnProgressComplete()
        {
            while (MatchGridController.Instance.IsBoardBusy())
            {
                yield return null;
            }
            // Running out of progress only fails the level if the quests are still open once the
            // board has settled.
            if (!QuestsController.Instance.AreQuestsCompleted())
            {
                LevelController.Instance.IsPaused = true;
                LevelController.Instance.SetLevelFailedPanelActive(true);
            }
        }

        public override bool IsBusy()
        {
            return false;
        }
    }
}
