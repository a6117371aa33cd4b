/*
 * Quantity quest whose reward defaults to 0 and difficulty to EASY.
 */
using UnityEngine;

namespace MatchThree.Models
{
    public class ScoreQuest: QuantityQuest
    {
        public ScoreQuest(int howMany, int reward = 0, Quest.Difficulty difficulty = Difficulty.EASY) :
            base(howMany, difficulty, reward)
        { }
    }
}
