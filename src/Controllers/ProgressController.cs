/*
 * Picks between a moves-limited and a time-limited progress panel from the level's end condition,
 * then forwards progress, refunds and queries to whichever panel was picked. Initialize has to run
 * first, since every other member reads the chosen panel. When that panel reports its progress
 * complete, the level is failed through LevelController.
 */
using FS.Controllers;
using FS.Events;
using MatchThree.UI.Behaviours;
using MatchThree.Controllers.Grid;
using MatchThree.Events;
using MatchThree.Models;
using UnityEngine;

namespace MatchThree.Controllers
{
    public class ProgressController : AbstractController<ProgressController>
    {
        [SerializeField] private MaxMovesProgressPanelBehaviour maxMovesPanel = default;
        [SerializeField] private TimeProgressPanelBehaviour timePanel = default;

        private ProgressPanelBehaviour progressPanel;
        public ProgressPanelBehaviour ActivePanel { get { return progressPanel; } }

        private bool isMaxMoves = false;

        static ProgressPanelBehaviour.ProgressComplete it;
        
        /// <summary>
        /// Only the end-condition strings "seconds" and "moves" select a panel; the activation and
        /// setup that follow depend on one of them having matched.
        /// </summary>
        public void Initialize(LevelData levelData)
        {
            switch (levelData.EndConditionType)
            {
                case "seconds":
                    progressPanel = timePanel;
                    isMaxMoves = false;
                    break;
                case "moves":
                    progressPanel = maxMovesPanel;
                    isMaxMoves = true;
                    break;
            }
            progressPanel.gameObject.SetActive(true);
            progressPanel.InitUI(levelData);
            
            // Assigned with = rather than +=, so calling Initialize again replaces the earlier
            // handler instead of failing the level twice.
            progressPanel.OnProgressComplete = () =>
            {
                LevelController.Instance.LevelFailed();
            };
        }

        public void AddProgress(float amt)
        {
            // Adds to the panel's current progress in whatever unit that panel counts, then plays
            // the stretch effect so the change is visible.
            progressPanel.CurrentProgress += amt;
            StretchPanel();
        }

        public void CleanUp()
        {
            progressPanel.Destroy();
        }

        public float RemainingProgress { get { return progressPanel.RemainingProgress; } }

        public int RemainingProgressToPowerUpCount
        {
            get
            {
                return progressPanel.RemainingProgressToPowerUpCount;
            }
        }

        /// <summary>
        /// This is for "juicy" effects, after a new move is added
        /// to allow the player to see that it was.
        /// </summary>
        public void StretchPanel()
        {
            progressPanel.GetComponent<StretchableUIBehaviour>().Stretch();
        }

        public void RefundMoves(int howMany)
        {
            // Refunds reach only the matching panel kind: moves go back only on a moves panel and
            // time only on a time panel, so a call for the other kind does nothing.
            if (progressPanel is MaxMovesProgressPanelBehaviour)
            {
                progressPanel.Refund(howMany);
            }
        }

        public void RefundTime(float howMany)
        {
            if (progressPanel is TimeProgressPanelBehaviour)
            {
                progressPanel.Refund(howMany);
            }
        }
        public bool IsMaxMoves { get { return isMaxMoves; } }
    }
}
