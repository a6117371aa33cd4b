/*
 * Scores matches for the level and shows the results: a running score text, floating point labels,
 * a star progress bar and streak texts. Start subscribes the match handlers to EventManager and
 * DisplayStreak to the grid's refresh; CleanUp removes them with the same stored delegates, so
 * those fields must keep the instances that were subscribed. Each match adds to Score, whose
 * setter notifies ScoreUpdated and recomputes the star count, and default-strategy matches also
 * build the streak that DisplayStreak consumes.
 */
using FS.Controllers;
using FS.Events;
using MatchThree.Controllers.Grid;
using MatchThree.Grid.Models;
using MatchThree.Models;
using MatchThree.UI.Behaviours;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using MatchThree.Util;
using System;
using MatchThree.Events;
using MatchThree.Board.Events;

namespace MatchThree.Controllers
{
    public class ScoreController : AbstractController<ScoreController>
    {
        public delegate void OnScoreUpdated();
        [System.Serializable]
        public struct StreakToText
        {
            public int threshold;
            public DisappearingTextBehaviour streakText;
        }

        /// <summary>
        /// Three images, one per star threshold, positioned by SpawnStars.
        /// </summary>
        [SerializeField] private Image[] stars;
        private int starsEarned = 0;

        [SerializeField] private Image progressImage;
        [SerializeField] private TextMeshProUGUI scoreText;

        [SerializeField] private float scoreDisplayThreshold = 10.0f;
        [SerializeField] private float streakDuration = 5.0f;
        [SerializeField] private float scoreUpdateFrequency = 0.1f;
        [SerializeField] private StreakToText[] streakToText = default;

        private int currentScore;
        private int currentStreak;
        private float lastTimeScoreEarned;
        private float scoreUpdateTime;
        private OnScoreUpdated onScoreUpdated;
        private Action<CellMatchedEvent> cellMatch;
        private Action<CellsMatchedEvent> cellsMatch;
        private Action<SpecialCellMatchedEvent> specialCellMatched;

        private LevelData levelData;
        private DisappearingTextBehaviour activeStreakText;

        public int EarnedStarsCount { get { return starsEarned; } }

        public int Score
        {
            get
            {
                return currentScore;
            }

            set
            {
                currentScore = value;

                if(ScoreUpdated != null)
                {
                    ScoreUpdated();
                }

                LevelData data = LevelController.Instance.LevelData;

                // Thresholds are checked from three stars down: with 1000, 2000 and 3000, a score
                // of 2500 gives two stars. A score under the one-star threshold leaves the count
                // unchanged.
                if (data.ThreeStarsScore <= currentScore)
                {
                    starsEarned = 3;
                }
                else if (data.TwoStarsScore <= currentScore)
                {
                    starsEarned = 2;
                }
                else if (data.OneStarScore <= currentScore)
                {
                    starsEarned = 1;
                }
            }
        }

        public int CurrentStreak
        {
            get
            {
                return currentStreak;
            }

            set
            {
                currentStreak = value;
                // Every streak change also records the time since the level loaded.
                lastTimeScoreEarned = Time.timeSinceLevelLoad;
            }
        }

        public OnScoreUpdated ScoreUpdated
        {
            get
            {
                return onScoreUpdated;
            }

            set
            {
                onScoreUpdated = value;
            }
        }

        void Start()
        {
            levelData = LevelController.Instance.LevelData;

            MatchGridController.Instance.Grid.OnGridRefresh += DisplayStreak;

            cellsMatch = (evnt) =>
            {
                int total = 0;
                MatchInfo<Cell> info = evnt.MatchInfo;
                if(info == null)
                {
                    return;
                }

                // Larger default-strategy matches pay a flat bonus instead of per-cell points: 4
                // cells give 50, 5 give 80 and 6 or more give 100. Other strategies, and default
                // matches of three or fewer cells, sum each matched cell's PointsWorth.
                if (info.Strategy.Type.Equals(MatchStrategy<Cell>.StrategyType.DEFAULT_STRATEGY)
                    && info.Matches.Count > 3)
                {
                    switch (info.Matches.Count)
                    {
                        case 4:
                            total = 50;
                            break;
                        case 5:
                            total = 80;
                            break;
                        default:
                            total = 100;
                            break;
                    }
                } else
                {
                    foreach(var match in info.Matches)
                    {
                        total += match.PointsWorth;
                    }
                }

                // The label appears at the cell that started the match, tinted with the color
                // configured for its type.
                Cell initiator = info.MatchInitiator;
                Vector2 where = MatchGridController.Instance.Grid.CellToWorldPosition(initiator);
                Color32 color = ColorConfig.Instance.GetTypeColor(initiator.Type);

                Score += total;
                ShowScore(where, total, color);

                // Only the DEFAULT strategy id feeds the streak, which DisplayStreak reads and clears
                // on every grid refresh.
                if (info.Strategy.Type.TypeId.Equals(MatchStrategy<Cell>.StrategyType.DEFAULT))
                {
                    CurrentStreak += total;
                }
            };

            specialCellMatched = (evnt) =>
            {
                SpecialCell match = evnt.MatchedCell;
                // Special cells score their own PointsWorth and never add to the streak.
                Score += match.PointsWorth;
                ShowScore(MatchGridController.Instance.Grid.CellToWorldPosition(match), match.PointsWorth, Color.white);
            };

            EventManager.Subscribe(cellMatch);
            EventManager.Subscribe(cellsMatch);
            EventManager.Subscribe(specialCellMatched);

            // Stars are placed only when a progress image is assigned.
            if(HasProgress())
            {
                SpawnStars();
            }
        }

        public void ShowScore(Vector2 where, int howMuch, Color32 color)
        {
            // Amounts under the threshold (10 by default) return before the score text and
            // progress bar refresh, so those points appear on screen only with the next larger
            // award.
            if (howMuch < scoreDisplayThreshold)
            {
                return;
            }

            scoreText.text = currentScore.ToString();

            if (HasProgress())
            {
                UpdateScoreUI();
            }

            // If the pool hands back nothing, or an object of another type, no floating label is
            // shown.
            FloatingTextBehaviour fText = ObjectPool.Instance.GetObject(ObjectPool.ObjectType.FLOATING_TEXT) as FloatingTextBehaviour;

            if (fText != null)
            {
                fText.transform.position = where;
                fText.SetActive(true);
                fText.SetText(howMuch.ToString());
                fText.SetTextColor(color);
            }
        }

        void SpawnStars()
        {
            // Markers sit at distances proportional to each threshold over the three-star score: a
            // 300-wide bar with thresholds 1000, 2000 and 3000 puts them at x = -100, -200 and
            // -300, with y set to 0.
            float barWidth = progressImage.rectTransform.sizeDelta.x;

            float oneStarWidth = barWidth * ((levelData.OneStarScore * 1.0f) / levelData.ThreeStarsScore);
            float twoStarsWidth = barWidth * ((levelData.TwoStarsScore * 1.0f) / levelData.ThreeStarsScore);
            float threeStarsWidth = barWidth;

            int[] xPos = new int[]
            {
                -(int)oneStarWidth,
                -(int)twoStarsWidth,
                -(int)threeStarsWidth
            };

            for (int i = 0; i < 3; i++)
            {
                Vector3 local = progressImage.rectTransform.localPosition;
                local.x = xPos[i];
                local.y = 0;

                stars[i].GetComponent<RectTransform>().localPosition = local;
            }
        }

        void DisplayStreak()
        {
            // Entries are tried in array order and the first whose threshold the streak reaches
            // wins, so with entries 300 then 100 a streak of 350 shows the 300 text.
            foreach(StreakToText stw in streakToText)
            {
                if(stw.threshold <= currentStreak)
                {
                    if (activeStreakText != null && activeStreakText.IsActive)
                    {
                        activeStreakText.SetActive(false);
                    }
                    activeStreakText = stw.streakText;
                    activeStreakText.SetActive(true);
                    break;
                }
            }

            // The streak restarts at zero on every grid refresh, whether or not a text was shown.
            currentStreak = 0;
        }

        private bool HasProgress()
        {
            return progressImage != null;
        }

        private void UpdateScoreUI()
        {
                // Fill is score over the three-star score, e.g. 1500 of 3000 gives 0.5, and it
                // only ever grows.
                float next = (Score * 1.0f) / LevelController.Instance.LevelData.ThreeStarsScore;

                if (next > progressImage.fillAmount)
                {
                    progressImage.fillAmount = next;
                }

                scoreUpdateTime = Time.timeSinceLevelLoad;
        }

        public void CleanUp()
        {
            MatchGridController.Instance.Grid.OnGridRefresh -= DisplayStreak;

            EventManager.Unsubscribe(cellMatch);
            EventManager.Unsubscribe(cellsMatch);
            EventManager.Unsubscribe(specialCellMatched);
        }
    }
}
