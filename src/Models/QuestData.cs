/*
 * Unity-serialized quest settings: a target range, a difficulty, a reward and the level modes the
 * quest is available for.
 */
using System;
using MatchThree.Controllers;
using UnityEngine;

namespace MatchThree.Models
{
    public abstract class QuestData
    {
        [SerializeField] public Vector2Int targetRange;
        [SerializeField]
        private Quest.Difficulty difficulty;
        [SerializeField]
        private LevelController.Mode[] availableForModes;
        [SerializeField]
        private int reward;

        public int Reward
        {
            get { return reward;  }
            set { reward = value; }
        }

        public Vector2Int TargetRange
        {
            get { return targetRange;  }
            set { targetRange = value; }
        }

        public Quest.Difficulty Difficulty
        {
            get { return difficulty; }
            set { difficulty = value; }
        }

        public bool IsAvailableForMode(LevelController.Mode forMode)
        {
            // Returns true at the first entry that is ANY or equals forMode, so an ANY entry makes
            // the quest available in every mode. An empty array gives false, and a null one
            // throws.
            foreach (LevelController.Mode available in availableForModes)
            {
                if (available.Equals(LevelController.Mode.ANY) || available.Equals(forMode))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
