/*
 * Builds random quests from the score and type quest data set in the inspector. Start merges both
 * arrays into allData, score entries first, for GetQuests. Each Get method turns every data entry
 * that fits the difficulty and mode into a fresh quest group with its own random targets, then
 * returns one group at random. Unity's integer Random.Range excludes its upper bound, so a
 * TargetRange of (10, 20) gives targets from 10 to 19.
 */
using FS.Controllers;
using MatchThree.Models;
using System.Collections.Generic;
using UnityEngine;

namespace MatchThree.Controllers
{
    public class QuestsFactory : AbstractController<QuestsFactory>
    {
        [SerializeField] private ScoreQuestData[] scoreQuests = default;
        [SerializeField] private TypeQuestData[] typeQuests = default;

        private QuestData[] allData;

        void Start()
        {
            allData = new QuestData[scoreQuests.Length + typeQuests.Length];
            int index = 0;
            foreach (var q in scoreQuests)
            {
                allData[index++] = q;
            }
            foreach (var q in typeQuests)
            {
                allData[index++] = q;
            }
        }

        /***************** SCORE *****************/

        public ScoreQuest CreateScoreQuest(ScoreQuestData data)
        {
            int target = Random.Range(data.TargetRange.x, data.TargetRange.y);
            return new ScoreQuest(target, data.Reward, data.Difficulty);
        }

        public List<Quest> CreateScoreQuests(ScoreQuestData data)
        {
            List<Quest> quests = new List<Quest>();

            // Wraps a single score quest in a list so it can stand as a group beside the
            // multi-quest type groups.
            int target = Random.Range(data.TargetRange.x, data.TargetRange.y);
            quests.Add(new ScoreQuest(target, data.Reward, data.Difficulty));

            return quests;
        }

        public List<Quest> GetScoreQuests(Quest.Difficulty difficulty = Quest.Difficulty.EASY, LevelController.Mode mode = LevelController.Mode.ANY)
        {
            // At least one score entry must match the difficulty and mode, because the random
            // index is read straight from this list.
            List<List<Quest>> possible = QuestsWithDifficulty(scoreQuests, difficulty, mode);
            return possible[Random.Range(0, possible.Count)];
        }

        /***************** TYPE *****************/

        public List<Quest> GetTypeQuests(Quest.Difficulty difficulty = Quest.Difficulty.EASY, LevelController.Mode mode = LevelController.Mode.ANY)
        {
            List<List<Quest>> possible = QuestsWithDifficulty(typeQuests, difficulty, mode);
            return possible[Random.Range(0, possible.Count)];
        }

        public List<Quest> GetQuests(Quest.Difficulty difficulty = Quest.Difficulty.EASY, LevelController.Mode mode = LevelController.Mode.ANY)
        {
            List<List<Quest>> possible = QuestsWithDifficulty(allData, difficulty, mode);
            return possible[Random.Range(0, possible.Count)];
        }

        private List<List<Quest>> QuestsWithDifficulty(QuestData[] questData, Quest.Difficulty difficulty, LevelController.Mode mode = LevelController.Mode.ANY)
        {
            List<List<Quest>> qWithDiff = new List<List<Quest>>();
            foreach (var q in questData)
            {
                // Both the mode check and an exact difficulty match are required; every matching
                // entry gets a newly rolled group, and the groups the caller does not pick are
                // dropped.
                if (q.IsAvailableForMode(mode) && q.Difficulty.Equals(difficulty))
                {
                    if (q is ScoreQuestData)
                    {
                        qWithDiff.Add(CreateScoreQuests(q as ScoreQuestData));
                    }
                    else
                    {
                        // Any entry that is not score data is treated as type data here.
                        qWithDiff.Add(CreateTypeQuests(q as TypeQuestData));
                    }
                }
            }
            return qWithDiff;
        }

        public TypeQuest CreateTypeQuest(TypeQuestData data, List<string> types = null)
        {
            // A passed-in list narrows the choice to the types still unused; without one, all of
            // the data's types are candidates.
            string[] ts = types == null ? data.Types : types.ToArray();
            string type = ts[Random.Range(0, ts.Length)];
            int target = Random.Range(data.TargetRange.x, data.TargetRange.y);
            return CreateTypeQuest(type, target, data.Reward, data.Difficulty);
        }

        /// <summary>
        /// The type decides the quest class: "star" and "circle" are deliveries, "Frozen" and
        /// "Blocked" are special-cell quests, and anything else is a plain cell-type quest.
        /// </summary>
        public static TypeQuest CreateTypeQuest(string type, int target, int reward, Quest.Difficulty difficulty)
        {
            switch (type)
            {
                case "star":
                case "circle":
                    return new DeliveryQuest(type, target, reward, difficulty);
                case "Frozen":
                case "Blocked":
                    return new CellSpecialTypeQuest(type, target, reward, difficulty);
                default:
                    return new CellTypeQuest(type, target, reward, difficulty);
            }
        }

        public List<Quest> CreateTypeQuests(TypeQuestData data)
        {
            List<Quest> quests = new List<Quest>();

            // Each chosen type is removed from this copy, so a group holds distinct types: with
            // Types {red, blue, green} and HowMany 2, picking blue leaves red and green for the
            // second quest. HowMany can be at most the number of types, since each pick indexes
            // the remaining list.
            List<string> options = new List<string>(data.Types);
            for(int i = 0; i < data.HowMany; i++)
            {
                TypeQuest newQuest = CreateTypeQuest(data, options);
                quests.Add(newQuest);
                options.Remove(newQuest.Type);
            }

            return quests;
        }
    }

}
