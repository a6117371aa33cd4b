/*
 * Quest type for cell types, passing type, count, difficulty and reward to TypeQuest; reward
 * defaults to 0, difficulty to EASY.
 */
namespace MatchThree.Models
{
    public class CellTypeQuest : TypeQuest
    {

        public CellTypeQuest(string type, int howMany, int reward = 0, Difficulty difficulty = Difficulty.EASY) : base(type, howMany, difficulty, reward)
        {          
            
        }
                   
    }
}
