/*
 * Quest type for special cells, built entirely by TypeQuest from its count, difficulty and reward.
 */
namespace MatchThree.Models
{
    public class CellSpecialTypeQuest : TypeQuest
    {
        public CellSpecialTypeQuest(string type, int howMany, int reward = 0, Difficulty difficulty = Difficulty.EASY) : base(type, howMany, difficulty, reward)
        {}
    }
}
