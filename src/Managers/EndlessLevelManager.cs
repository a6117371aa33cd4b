/*
 * Runs endless mode as a loop of quest sets drawn at the current difficulty. Each completed set
 * refunds time from its reward, adds a new set and shows an alert. When progress runs out while a
 * set is still open, the reward panel is shown instead of a failure. OnStop unsubscribes the
 * handler and resets the shared endless level data for the next run.
 */
using FS.Behaviours;
using FS.Controllers;
using FS.Events;
using MatchThree.Controllers;
using MatchThree.Controllers.Grid;
using MatchThree.Events;
using MatchThree.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MatchThree.Managers
{
    public class EndlessLevelManager : LevelManager
    {
        private Action<QuestsCompletedEvent> onQuestsComplete;
        private int completedQuests;
        private int currentDifficulty;
        private bool hasReceivedReward;

        public override void OnStart()
        {
            onQuestsComplete = (evnt) => { OnQuestsComplete(evnt.Quests); };
            EventManager.Subscribe(onQuestsComplete);
            // Quests come from DifficultyController's current difficulty, read each time a set is
            // drawn, so a difficulty change affects the next set.
            QuestsController.Instance.Initialize(
                QuestsFactory.Instance.GetQuests(DifficultyController.Instance.Difficulty, LevelController.Mode.ENDLESS));
            ProgressController.Instance.Initialize(CurrentLevelData());
        }

        public override LevelData CurrentLevelData()
        {
            return EndlessLevelDataController.Instance.LevelData;
        }

        public override void OnStop()
        {
            EventManager.Unsubscribe(onQuestsComplete);
            EndlessLevelDataController.Instance.ResetLevelData();
            GC.Collect();
        }

        public override IEnumerator OnLevelComplete()
        {
            LevelController.Instance.LevelComplete();
            yield return null;
        }

        public override void OnQuestsComplete(List<Quest> quests)
        {
            if (QuestsController.Instance.AreQuestsCompleted())
            {
                completedQuests++;
                // CollectReward's value is given back as time, so finishing quests lengthens the
                // run.
                ProgressController.Instance.RefundTime(QuestsController.Instance.CollectReward());
                QuestsController.Instance.AddQuests(
                    QuestsFactory.Instance.GetQuests(DifficultyController.Instance.Difficulty, LevelController.Mode.ENDLESS)
                );
                InfoTextController.Instance.QuestAlert("New quest!");
                hasReceivedReward = true;
            }
        }

        public override IEnumerator OnProgressComplete()
        {
            while (MatchGridController.Instance.IsBoardBusy())
            {
                yield return null;
            }
            // The reward panel appears only if quests are still open once the board has settled.
            if (!QuestsController.Instance.AreQuestsCompleted())
            {
                LevelController.Instance.SetEndlessRewardPanelActive(true);
            }
        }

        public override bool IsBusy()
        {
            return false;
        }
    }
}
