/*
 * Runs a boss level by turning completed quest sets into laser hits on the boss. OnStart loads
 * easy boss quests and the boss level data, then subscribes to quest-completion and boss-hit
 * events. OnStop removes those same handlers. When every quest is done, the laser hits the boss.
 * Each hit either hands out a fresh quest set or, once the boss is dead, starts OnLevelComplete,
 * which waits for the board and boss to settle and pays a once-a-day gold reward. If progress runs
 * out with quests left open, the failed panel is shown.
 */
using FS.Controllers;
using FS.Events;
using FS.Coroutines.Utils;
using MatchThree.Behaviours;
using MatchThree.Controllers;
using MatchThree.Controllers.Grid;
using MatchThree.Events;
using MatchThree.Models;
using MatchThree.UI.Behaviours;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

namespace MatchThree.Managers
{
    public class BossLevelManager : LevelManager
    {
        private BossBehaviour bossBehaviour;
        private LaserBehaviour laserBehaviour;
        /// <summary>
        /// Handlers are kept in fields so that OnStop unsubscribes the same delegate instances that
        /// OnStart subscribed.
        /// </summary>
        private Action<QuestsCompletedEvent> onQuestsComplete;
        private Action<BossHitEvent> onBossHit;

        private const int BOSS_REWARD = 200;

        public BossLevelManager(BossBehaviour bossBehaviour, LaserBehaviour laserBehaviour)
        {
            this.bossBehaviour = bossBehaviour;
            this.laserBehaviour = laserBehaviour;
        }

        public override void OnStart()
        {
            QuestsController.Instance.Initialize(
                QuestsFactory.Instance.GetTypeQuests(
                    Quest.Difficulty.EASY, LevelController.Mode.BOSS));
            ProgressController.Instance.Initialize(CurrentLevelData());
            onQuestsComplete = (evnt) => { OnQuestsComplete(evnt.Quests); };
            onBossHit = (evnt) =>
            {
                // While the boss is still alive, new easy quests are added, so the next full set
                // of completed quests fires the laser again.
                if (!bossBehaviour.IsAlive)
                {
                    LevelController.Instance.StartCoroutine(OnLevelComplete());
                }
                else
                {
                    QuestsController.Instance.AddQuests(
                     QuestsFactory.Instance.GetTypeQuests(
                         Quest.Difficulty.EASY, LevelController.Mode.BOSS));
                }
            };
            EventManager.Subscribe(onBossHit);
            EventManager.Subscribe(onQuestsComplete);
        }

        public override LevelData CurrentLevelData()
        {
            // Every boss level uses the boss level data at index 0.
            return LevelDataController.Instance.GetBossLevelData(0);
        }

        public override void OnStop()
        {
            EventManager.Unsubscribe(onBossHit);
            EventManager.Unsubscribe(onQuestsComplete);
            GC.Collect();
        }

        public override IEnumerator OnLevelComplete()
        {
            LevelController.Instance.LevelComplete();
            // Waits until the board is idle and the boss GameObject has been deactivated before
            // any panel is shown.
            while (MatchGridController.Instance.IsBoardBusy()
                || bossBehaviour.gameObject.activeInHierarchy)
            {
                yield return null;
            }
            // The gold reward is paid once per calendar day, counted in days since year 1.
            int killDay = (int)(DateTime.Today.Ticks / TimeSpan.TicksPerDay);
            int lastKillDay = GameDataController.Instance.BossKillDay;
            // Example: after a first kill today, BossKillDay equals today's number. A second kill
            // on the same day shows only the complete panel, with no gold.
            if (lastKillDay != killDay)
            {
                GameDataController.Instance.BossKillDay = killDay;
                LevelController.Instance.SetBossRewardPanelActive(true);
                GameDataController.Instance.AquireGold(BOSS_REWARD);
            }
            else
            {
                LevelController.Instance.SetBossLevelCompletePanelActive(true);
            }
            yield return null;
        }

        public override void OnQuestsComplete(List<Quest> quests)
        {
            // Quest events can arrive while only some quests are done; the laser fires only once
            // all of them are complete.
            if (!QuestsController.Instance.AreQuestsCompleted())
            {
                return;
            }
            laserBehaviour.Hit(bossBehaviour);
        }

        public override IEnumerator OnProgressComplete()
        {
            while (MatchGridController.Instance.IsBoardBusy())
            {
                yield return null;
            }
            if (!QuestsController.Instance.AreQuestsCompleted())
            {
                // Pauses the level, yields Yielder.Get(1), and only then shows the failed panel.
                LevelController.Instance.IsPaused = true;
                yield return Yielder.Get(1);
                LevelController.Instance.SetBossLevelFailedPanelActive(true);
            }
        }

        public override bool IsBusy()
        {
            // The level counts as busy while the boss is casting or the laser is in use.
            return bossBehaviour.IsCasting() || laserBehaviour.IsBusy;
        }
    }
}
