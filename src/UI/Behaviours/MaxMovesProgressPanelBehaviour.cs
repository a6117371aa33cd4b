using MatchThree.Ads.Controllers;
using MatchThree.Controllers.Grid;
using MatchThree.Controllers;
using MatchThree.Managers;
using MatchThree.Models;
using System.Collections;
using TMPro;
using UnityEngine;
using FS.Controllers;

namespace MatchThree.UI.Behaviours
{
    public class MaxMovesProgressPanelBehaviour : ProgressPanelBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI movesLeft;

        public bool hasDisplayedPanel = false;
        public bool hasDisplayedContinuePanel = false;

        public override void InitUI(LevelData data)
        {
            // Each counted move checks for the end of the moves; finishing is handled by OnComplete.
            levelProgressManager = new MaxMovesProgressManager(data.AmtTillEndCondition, () => StartCoroutine(OnProgress()));

            isDirty = true;
        }

        private IEnumerator OnProgress()
        {
            isDirty = true;

            // Some quests have the effect that the player moves pawns around in the level, e.g. power ups. We thus wait until
            // all slots are done. Otherwise follow-up quests that are based o specific slot positions may break.
            while (AbstractController<MatchGridController>.Instance.IsBoardBusy())
            {
                yield return null;
            }

            var questsCompleted = AbstractController<QuestsController>.Instance.AreQuestsCompleted();
            if (!questsCompleted)
            {
                // When moves run out with quests still open, the continue panel is offered once
                // per panel instance and gets OnComplete as its callback.
                if (RemainingProgress == 0 && !hasDisplayedContinuePanel)
                {
                    AbstractController<LevelController>.Instance.SetContinuePanelActive(true, OnComplete);
                    hasDisplayedContinuePanel = true;

                    // The panel's close runs OnComplete, which finishes the level unless moves
                    // were refunded.
                    yield break;
                }
                else if (RemainingProgress <= 5.0f 
                    && !questsCompleted 
                    && AbstractController<AdsController>.Instance.HasVideo(AdsController.AdPlacement.REWARD_VIDEO)
                    && !hasDisplayedPanel)
                {
                    AbstractController<LevelController>.Instance.SetRewardPanelActive(true);
                    hasDisplayedPanel = true;
                }
            }

            OnComplete();
        }

        public void OnComplete()
        {
            // Finishes only at zero moves or fewer; a refund made while the continue panel is open
            // pushes this past zero so play goes on.
            if(RemainingProgress <= 0)
            {
                if(OnProgressComplete != null)
                {
                    OnProgressComplete.Invoke();
                }

                Destroy();
            }
        }

        public override void Destroy()
        {
            levelProgressManager.Complete();
        }

        public override void Refund(float howMany)
        {
            levelProgressManager.Refund(howMany);
        }

        protected override void UpdateUI()
        {
            // Rounded down, so 2.5 moves left shows "2".
            movesLeft.text = Mathf.FloorToInt(RemainingProgress).ToString();
        }
    }
}
