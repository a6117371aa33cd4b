using System;
using MatchThree.Behaviours;
using MatchThree.Controllers.Grid;
using MatchThree.Events;
using MatchThree.Managers;
using MatchThree.Models;
using MatchThree.UI.Behaviours;
using FS.Events;
using UnityEngine;

namespace MatchThree.Controllers
{
    /// <summary>
    /// Runs one level scene: picks the level manager for the mode SceneController stored in the
    /// "type" preference, starts it, ends it and opens the level's panels.
    /// </summary>
    public class LevelController : AbstractLevelController
    {
        /// <summary>
        /// Modes a quest can be dealt in; ANY matches every mode.
        /// </summary>
        public enum Mode
        {
            ANY,
            DEFAULT,
            ENDLESS,
            BOSS,
        }

        [Serializable]
        public struct StarsToGold
        {
            public int starCount;
            public int goldReward;
        }

        /// <summary>
        /// Gold paid for each star count reached for the first time.
        /// </summary>
        public StarsToGold[] starsToGoldRatios;

        [SerializeField] private GameObject levelCompletedPanel;
        [SerializeField] private GameObject levelFailedPanel;
        [SerializeField] private GameObject rewardPanel;
        [SerializeField] private ContinuePanelBehaviour continuePanel;
        [SerializeField] private GameObject endlessRewardPanel;
        [SerializeField] private GameObject endlessLevelTip;
        [SerializeField] private GameObject bossRewardPanel;
        [SerializeField] private GameObject bossLevelCompletePanel;
        [SerializeField] private GameObject bossLevelFailedPanel;
        [SerializeField] private BossBehaviour boss;
        [SerializeField] private LaserBehaviour laser;

        private LevelManager levelManager;
        private bool isComplete;

        public bool IsPaused { get; set; }

        public bool IsComplete { get { return isComplete; } }

        /// <summary>
        /// Zero-based, the level the default manager plays.
        /// </summary>
        public int Level { get { return GameDataController.Instance.GetCurrentLevel(); } }

        public LevelData LevelData { get { return levelManager.CurrentLevelData(); } }

        protected override void Awake()
        {
            base.Awake();
            // One level scene serves the standard and endless modes, so the stored type tells them
            // apart.
            switch (PlayerPrefs.GetString("type"))
            {
                case "endless":
                    levelManager = new EndlessLevelManager();
                    break;
                case "boss":
                    levelManager = new BossLevelManager(boss, laser);
                    break;
                default:
                    levelManager = new DefaultLevelManager();
                    break;
            }
        }

        /// <summary>
        /// Runs after QuestsFactory and DifficultyController have started and before the board,
        /// ScoreController and BossBehaviour read the level.
        /// </summary>
        private void Start()
        {
            LevelStart();
            levelManager.OnStart();
            // Only the refund matching the level's end condition takes effect.
            int bonus = levelManager.InitialProgressBonus();
            ProgressController.Instance.RefundMoves(bonus);
            ProgressController.Instance.RefundTime(bonus);
        }

        public bool IsBusy()
        {
            return levelManager.IsBusy();
        }

        /// <summary>
        /// Called by the managers from their own OnLevelComplete, so it must not call them back.
        /// </summary>
        public void LevelComplete()
        {
            isComplete = true;
            TimeController.Instance.StopTimer();
            EventManager.FireEvent(new LevelCompleteEvent());
        }

        /// <summary>
        /// Moves or time ran out; the manager decides between the fail and the reward panel.
        /// </summary>
        public void LevelFailed()
        {
            StartCoroutine(levelManager.OnProgressComplete());
        }

        public void RefundMove(int howMany)
        {
            ProgressController.Instance.RefundMoves(howMany);
        }

        /// <summary>
        /// Score unhooks from the grid before the board is torn down.
        /// </summary>
        public void CleanUp()
        {
            levelManager.OnStop();
            ScoreController.Instance.CleanUp();
            MatchGridController.Instance.CleanUp();
            QuestsController.Instance.CleanUp();
            ProgressController.Instance.CleanUp();
            CellMatchController.Instance.CleanUp();
            TimeController.Instance.StopTimer();
        }

        public void SetLevelCompletedPanelActive(bool active)
        {
            levelCompletedPanel.SetActive(active);
        }

        public void SetLevelFailedPanelActive(bool active)
        {
            levelFailedPanel.SetActive(active);
        }

        public void SetRewardPanelActive(bool active)
        {
            rewardPanel.SetActive(active);
        }

        public void SetContinuePanelActive(bool active, CloseAwarePanel.CloseAction onClose)
        {
            continuePanel.OnClose(onClose);
            continuePanel.gameObject.SetActive(active);
        }

        public void SetEndlessRewardPanelActive(bool active)
        {
            endlessRewardPanel.SetActive(active);
        }

        public void SetEndlessLevelTipActive(bool active)
        {
            endlessLevelTip.SetActive(active);
        }

        public void SetBossRewardPanelActive(bool active)
        {
            bossRewardPanel.SetActive(active);
        }

        public void SetBossLevelCompletePanelActive(bool active)
        {
            bossLevelCompletePanel.SetActive(active);
        }

        public void SetBossLevelFailedPanelActive(bool active)
        {
            bossLevelFailedPanel.SetActive(active);
        }
    }
}
