/*
 * Base for quests, holding a difficulty ranked 1 to 3 and a reward. Subclasses define completion,
 * reset and how acquired amounts are counted.
 */
namespace MatchThree.Models
{
    public abstract class Quest
    {
        public enum Difficulty
        {
            EASY = 1,
            MEDIUM = 2,
            HARD = 3,
        }

        private Difficulty difficulty;
        private int reward;

        public Quest(Difficulty difficulty, int reward)
        {
            this.difficulty = difficulty;
            this.reward = reward;
        }

        public int Reward => reward;
        
        public Difficulty QuestDifficulty => difficulty;

        public abstract bool IsComplete();
        public abstract void Reset();
        public abstract void Aquire(float amt);
    }
}
