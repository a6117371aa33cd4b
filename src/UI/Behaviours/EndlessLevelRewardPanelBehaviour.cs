/*
 * Ends an endless level by converting its score to gold and animating the result. OnEnable picks
 * the gold ratio from the score range, saves a new highscore, grants the gold at once, pauses the
 * level and starts ShowPanel. The coroutine then lights the difficulty stars, waits, and counts
 * the displayed score and gold up frame by frame. The count-up only changes the texts, because the
 * gold was already granted.
 */
using MatchThree.Controllers;
using System.Collections;
using TMPro;
using UnityEngine;

namespace MatchThree.UI.Behaviours
{
    public class EndlessLevelRewardPanelBehaviour : MonoBehaviour
    {
        /// <summary>
        /// One row of the score-to-gold table: scores from range.x to range.y, both inclusive, earn
        /// one gold per ratio points.
        /// </summary>
        [System.Serializable]
        public struct RangeRatio
        {
            public Vector2Int range;
            public int ratio;
        }
        
        [SerializeField]
        private RangeRatio[] rangeRatios;

        [SerializeField]
        private TextMeshProUGUI scoreTxt;

        [SerializeField]
        private TextMeshProUGUI goldTxt;

        [SerializeField]
        private DifficultyStarBehaviour[] stars;

        [SerializeField]
        private GameObject mask;

        [SerializeField]
        private int conversionPerFrame = 10;

        [SerializeField]
        private float logicDelay = 1.5f;

        private int score;
        private int scoreToGoldRatio;
        private int scoreConverted;
        private int conversionStep;

        private int goldCollected;


        private void OnEnable()
        {
            score = ScoreController.Instance.Score;

            foreach(RangeRatio ratio in rangeRatios)
            {
                // The first matching row wins: with rows 0–999 at 50 and 1000–4999 at 40, a score
                // of 1000 uses 40.
                if(ratio.range.x <= score && ratio.range.y >= score)
                {
                    scoreToGoldRatio = ratio.ratio;
                    break;
                }
            }

            // Turns the serialized divisor into a per-frame amount, rounded up: score 1000 over 10
            // gives 100 per frame. The divisor is kept for the next enable.
            conversionStep = Mathf.CeilToInt((float)score / conversionPerFrame);

            if(score > GameDataController.Instance.EndlessLevelHighscore)
            {
                GameDataController.Instance.EndlessLevelHighscore = score; 
            }

            // The integer division already truncates: a score of 1030 at ratio 40 grants 25 gold.
            GameDataController.Instance.AquireGold(Mathf.FloorToInt(score / scoreToGoldRatio));

            AudioController.Instance.StopGameAudio();
            AudioController.Instance.MuteMainTheme(true);
            AudioController.Instance.PlayLevelFinished(true);

            LevelController.Instance.IsPaused = true;

            mask.SetActive(true);
            scoreTxt.text = "0";
            goldTxt.text = "0";

            StartCoroutine(ShowPanel());
        }

        private IEnumerator ShowPanel()
        {
            for (int i = 0; i < stars.Length; i++)
            {
                // One star per difficulty step, as on the level's difficulty bar: EASY (1) lights one.
                stars[i].SetActive(i < (int)DifficultyController.Instance.Difficulty);
            }

            yield return FS.Coroutines.Utils.Yielder.Get(logicDelay);

            while (scoreConverted <= score)
            {
                if (conversionStep > score)
                {
                    conversionStep -= score;
                }
                // Each frame the displayed score grows by one step and is clamped so it never
                // passes the final score. With a score of 1000 and a step of 100, the text shows
                // 100, 200 and so on up to 1000.
                scoreConverted = Mathf.Clamp(scoreConverted + conversionStep, 0, score);
                goldCollected = Mathf.CeilToInt(scoreConverted / scoreToGoldRatio);

                scoreTxt.text = scoreConverted.ToString();
                goldTxt.text = goldCollected.ToString();

                yield return FS.Coroutines.Utils.Yielder.EndOfFrame;
            }
        }
    }
}
