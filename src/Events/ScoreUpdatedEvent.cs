/*
 * Event holding two integers, AquiredScore and CurrentScore, both fixed in the constructor.
 */
using FS.Events;

namespace MatchThree.Events
{
    public class ScoreUpdatedEvent: Event
    {
        private int aquiredScore;
        private int currentScore;

        /// <summary>
        /// Argument order is aquiredScore then currentScore; both are int, so swapping them still
        /// compiles.
        /// </summary>
        public ScoreUpdatedEvent(int aquiredScore, int currentScore){
            this.currentScore = currentScore;
            this.aquiredScore = aquiredScore;
        }

        public int CurrentScore{
            get{ return currentScore; }
        }

        public int AquiredScore{
            get{ return aquiredScore; }
        }
    }
}
