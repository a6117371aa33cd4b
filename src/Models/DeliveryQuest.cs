/*
 * Delivery quest whose constructor passes type, count, difficulty and reward to TypeQuest.
 */
using UnityEngine;

namespace MatchThree.Models
{
    public class DeliveryQuest : TypeQuest
    {
        public DeliveryQuest(string type, int howMany, int reward = 0, Quest.Difficulty difficulty = Quest.Difficulty.EASY) : base(type, howMany, difficulty, reward)
        {
        }
    }
}
