using FS.Behaviours;
using FS.Controllers;
using MatchThree.Controllers;
using MatchThree.Managers;
using System.Collections;
using TMPro;
using UnityEngine;

namespace MatchThree.UI.Panels
{
    public class LevelCompletePanel : AbstractMonoBehaviour
    {
        private int goldEarnedThisLevel;
        private int starsEarnedPreviously;

        [SerializeField]
        private bool levelCompletedPanel = true;

        [SerializeField]
        public GameObject mask;

        [SerializeField]
        private float panelLogicDelay = 0.1f;

        [SerializeField]
        private float starPopupDelay = 0.5f;

        [SerializeField]
        private TextMeshProUGUI score;

        [SerializeField]
        private TextMeshProUGUI gold;

        [SerializeField]
        private StarsBundle[] stars;

        private WaitForSeconds waitForPopup;

        private WaitForSeconds waitForStar;

        void OnEnable()
        {
            // Built here rather than once so Inspector changes to the delays take effect every
            // time the panel opens.
            waitForPopup = new WaitForSeconds(panelLogicDelay);
            waitForStar = new WaitForSeconds(starPopupDelay);

            var lastStarCount = AbstractController<GameDataController>.Instance.GetStars(AbstractController<LevelController>.Instance.Level);

            // reset stars
            for (var i = 0; i < stars.Length; i++)
            {
                var s = stars[i];

                s.EarnedStar.SetActive(false);
                s.ClosedStar.SetActive(true);
                // Before the reveal, the star text shows only for stars not yet earned on a
                // previous attempt at this level.
                s.StarText.SetActive(i >= lastStarCount);
            }

            mask.SetActive(true);

            StartCoroutine(ShowPanel());
        }

        /// <summary>
        /// Reads the stored stars before saving, so the gold below counts only stars newly reached
        /// this round.
        /// </summary>
        private void UpdateUserProgress()
        {
            var starCount = AbstractController<ScoreController>.Instance.EarnedStarsCount;
            var level = AbstractController<LevelController>.Instance.Level;

            starsEarnedPreviously = AbstractController<GameDataController>.Instance.GetStars(level);
            goldEarnedThisLevel = 0;

            // Keeps the better stars and the better score, so a higher score with equal stars is
            // saved as well.
            AbstractController<GameDataController>.Instance.UpdateLevelData(level, starCount, AbstractController<ScoreController>.Instance.Score);

            if (starsEarnedPreviously < starCount)
            {
                // Check if we gained additional starCounts with the last round.
                // Get gold for the stars earned for the first time
                foreach (var data in AbstractController<LevelController>.Instance.starsToGoldRatios)
                {
                    // Example: 1 star before and 3 now pays the rewards for the 2- and 3-star
                    // entries but not the 1-star one.
                    if (data.starCount <= starCount && data.starCount > starsEarnedPreviously)
                    {
                        // goldEarnedThisLevel starts from zero above, so a second opening of the
                        // same panel instance pays only stars that are new then.
                        goldEarnedThisLevel += data.goldReward;
                    }
                }
            }

            AbstractController<GameDataController>.Instance.AquireGold(goldEarnedThisLevel);

            var maxLvl = AbstractController<GameDataController>.Instance.GetMaxLevel();
            
            // Unlocks the next level only when it is past the stored maximum, so replaying an old
            // level never lowers it, and only when the level table holds it.
            if (maxLvl < level + 1 && level + 1 < AbstractController<LevelDataController>.Instance.MaxLevels)
            {
                AbstractController<GameDataController>.Instance.SetMaxLevel(level + 1);

                // Level is zero-based, so this fires on finishing the tenth level.
                if (level == DefaultLevelManager.ENDLESS_MODE_UNLOCK_LEVEL)
                {
                    AbstractController<LevelController>.Instance.SetEndlessLevelTipActive(true);
                }
            }
        }

        private IEnumerator ShowPanel()
        {
            AbstractController<AudioController>.Instance.StopGameAudio();
            AbstractController<AudioController>.Instance.MuteMainTheme(true);
            AbstractController<AudioController>.Instance.PlayLevelFinished(levelCompletedPanel);

            AbstractController<LevelController>.Instance.IsPaused = true;

            // Progress is saved before the first wait, so it is stored even if the panel is closed
            // while the stars animate; the panel of a failed level saves nothing.
            if (levelCompletedPanel)
            {
                UpdateUserProgress();
            }

            yield return waitForPopup;

            score.text = AbstractController<ScoreController>.Instance.Score.ToString();

            if (levelCompletedPanel)
            {
                var anyGoldAquired = goldEarnedThisLevel > 0;

                gold.gameObject.SetActive(anyGoldAquired);

                if (anyGoldAquired)
                {
                    gold.text = goldEarnedThisLevel.ToString();
                }

                var starsEarned = AbstractController<ScoreController>.Instance.EarnedStarsCount;

                for (var i = 0; i < stars.Length; i++)
                {
                    var isStarEarned = i < starsEarned;
                    
                    stars[i].EarnedStar.SetActive(isStarEarned);
                    stars[i].ClosedStar.SetActive(!isStarEarned);
                    // Compared with the count from before this round, so the text stays hidden
                    // only for stars earned in earlier rounds.
                    stars[i].StarText.SetActive(i >= starsEarnedPreviously);

                    // Waits after each star, so the stars show one by one, starPopupDelay apart.
                    yield return waitForStar;
                }
            }
        }

        [System.Serializable]
        public struct StarsBundle
        {
            [SerializeField]
            private GameObject earnedStar;

            [SerializeField]
            private GameObject closedStar;

            [SerializeField]
            private GameObject starText;
            
            public GameObject EarnedStar
            {
                get { return earnedStar; }
            }

            public GameObject ClosedStar
            {
                get { return closedStar; }
            }

            public GameObject StarText
            {
                get { return starText; }
            }
        }
    }
}
