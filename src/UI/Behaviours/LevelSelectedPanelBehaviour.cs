/*
 * Refreshes the selected-level panel each time it is enabled, from the stored data of the current
 * level. It shows the level number counted from one, the high score only when above zero, open or
 * closed star sprites, and the level's quests. All quest widgets are hidden first, then shown
 * again for each quest found.
 */
using FS.Controllers;
using MatchThree.Controllers;
using MatchThree.Models;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MatchThree.UI.Behaviours
{
    public class LevelSelectedPanelBehaviour : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI levelNumber;

        [SerializeField]
        private TextMeshProUGUI score;

        [SerializeField]
        private GameObject scoreHolder;

        [SerializeField]
        private GameObject imagesHolder;

        [SerializeField]
        private StarSprites[] sprites;

        [SerializeField]
        private StarUI[] starsHolder;

        [SerializeField]
        private ScoreQuestUI scoreQuest;

        [SerializeField]
        private TypeQuestUI[] typeQuests;
        
        void OnEnable()
        {
            ShowPanel();
        }

        private void ShowPanel()
        {
            int level = AbstractController<GameDataController>.Instance.GetCurrentLevel();
            int starCount = AbstractController<GameDataController>.Instance.GetStars(level);
            int highScore = AbstractController<GameDataController>.Instance.GetMaxScore(level);

            levelNumber.text = (level + 1).ToString();
            
            if (highScore > 0)
            {
                scoreHolder.SetActive(true);
                score.text = highScore.ToString();
            }
            else
            {
                scoreHolder.SetActive(false);
            }

            for (var i = 0; i < starsHolder.Length; i++)
            {
                // With 2 stars and three holders, stars 0 and 1 are open with their info hidden,
                // and star 2 is closed with its info shown; sprites needs at least as many entries
                // as starsHolder.
                var activeStar = i < starCount;

                starsHolder[i].star.sprite = activeStar ? sprites[i].open : sprites[i].closed;
                starsHolder[i].starInfo.SetActive(activeStar == false);
            }

            var quests = AbstractController<LevelDataController>.Instance.GetQuests(level);

            scoreQuest.SetActive(false);

            foreach (var ui in typeQuests)
            {
                ui.SetActive(false);
            }

            // imagesHolder ends in the state set by the last score or type quest in the list.
            for (var i = 0; i < quests.Count; i++)
            {
                var quest = quests[i];
                if (quest is ScoreQuest)
                {
                    scoreQuest.SetActive(true);
                    imagesHolder.SetActive(false);
                    // Shows the target score from the quest's HowMany.
                    scoreQuest.score.text = (quest as ScoreQuest).HowMany.ToString();
                }
                else if (quest is TypeQuest)
                {
                    var typeQuest = quest as TypeQuest;

                    // The widget is picked by the quest's index in the list, not by a count of
                    // type quests, so typeQuests needs an entry for each quest position used.
                    var ui = typeQuests[i];

                    imagesHolder.SetActive(true);
                    ui.SetActive(true);
                    ui.typeImage.sprite = SpritePool.Instance.GetSprite(typeQuest.Type);
                    ui.howMany.text = typeQuest.HowMany.ToString();
                }
            }
        }

        /// <summary>
        /// Widgets of a score quest; SetActive toggles only the holder object.
        /// </summary>
        [System.Serializable]
        public struct ScoreQuestUI
        {
            public GameObject scoreHolder;
            public TextMeshProUGUI score;
            
            public void SetActive(bool active)
            {
                scoreHolder.SetActive(active);
            }
        }

        /// <summary>
        /// Widgets of a type quest; SetActive toggles the image and the count together.
        /// </summary>
        [System.Serializable]
        public struct TypeQuestUI
        {
            public Image typeImage;
            public TextMeshProUGUI howMany;

            public void SetActive(bool active)
            {
                typeImage.gameObject.SetActive(active);
                howMany.gameObject.SetActive(active);
            }
        }

        [System.Serializable]
        public struct StarSprites
        {
            public Sprite open;
            public Sprite closed;
        }

        [System.Serializable]
        public struct StarUI
        {
            public Image star;
            public GameObject starInfo;
        }
    }
}
