/*
 * Quest that is complete once the acquired amount reaches the target count.
 */
using UnityEngine;

namespace MatchThree.Models 
{
    public class QuantityQuest : Quest
    {
        private float howMany;
        private float aquired;

        public QuantityQuest(int howMany, Difficulty difficulty, int reward) : base(difficulty, reward)
        {
            this.howMany = howMany;
        }

        public float HowMany => howMany;

        public float Aquired => aquired;

        /// <summary>
        /// Clamped to the range 0 to howMany. With howMany 10 and 12 acquired, 10 - 12 = -2 becomes
        /// 0, so overshooting still completes the quest. Negative amounts passed to Aquire raise
        /// the remaining count again.
        /// </summary>
        public float ItemsLeft => Mathf.Clamp(howMany - aquired, 0, howMany);

        public override bool IsComplete()
        {
            return ItemsLeft == 0; 
        }

        public override void Aquire(float amt)
        {
            aquired += amt;
        }

        public override void Reset()
        {
            aquired = 0;
        }
    }
}
