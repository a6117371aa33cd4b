using System.Collections.Generic;
using FS.Controllers;
using MatchThree.Grid.Models;
using MatchThree.Managers;
using MatchThree.Models;
using UnityEngine;

namespace MatchThree.Controllers
{
    /// <summary>
    /// Holds the level and boss tables and turns a level's quest column, such as "red:20;blue:15"
    /// or "score:5000", into its quests.
    /// </summary>
    public class LevelDataController : AbstractController<LevelDataController>
    {
        private const string SCORE_QUEST = "score";

        /// <summary>
        /// The layouts name only the special cells; the board deals the colours.
        /// </summary>
        private static readonly string[] SPECIAL_CELL_TYPES = { SpecialCell.EMPTY, SpecialCell.BLOCKED, SpecialCell.FROZEN };

        [SerializeField] private TextAsset levelsFile;
        [SerializeField] private TextAsset bossLevelsFile;

        private LevelDataManager levelDataManager = new LevelDataManager(SPECIAL_CELL_TYPES);
        private LevelDataManager bossLevelDataManager = new LevelDataManager(SPECIAL_CELL_TYPES);

        protected override void Awake()
        {
            base.Awake();
            levelDataManager.LoadLevelsData(levelsFile);
            bossLevelDataManager.LoadLevelsData(bossLevelsFile);
            // Needed in the level select and in every level scene.
            DontDestroyOnLoad(this);
        }

        public LevelData GetLevelData(int level)
        {
            return levelDataManager.GetDataForLevel(level);
        }

        public int MaxLevels
        {
            get { return levelDataManager.MaxLevels; }
        }

        public LevelData GetBossLevelData(int index)
        {
            return bossLevelDataManager.GetDataForLevel(index);
        }

        /// <summary>
        /// Fresh quests on every call, the same at the preview and in play; types map to quest
        /// classes as in QuestsFactory.
        /// </summary>
        public List<Quest> GetQuests(int level)
        {
            List<Quest> quests = new List<Quest>();
            foreach (string quest in GetLevelData(level).WinCondition.Split(';'))
            {
                string[] typeAndAmount = quest.Split(':');
                string type = typeAndAmount[0].Trim();
                int amount = int.Parse(typeAndAmount[1]);
                if (type.Equals(SCORE_QUEST))
                {
                    quests.Add(new ScoreQuest(amount));
                }
                else
                {
                    quests.Add(QuestsFactory.CreateTypeQuest(type, amount, 0, Quest.Difficulty.EASY));
                }
            }
            return quests;
        }
    }
}
