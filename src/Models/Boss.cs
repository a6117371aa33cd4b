namespace MatchThree.Models
{
    /// <summary>
    /// The boss's hit points; it is alive while any remain.
    /// </summary>
    public class Boss
    {
        private float hp;

        public Boss(float maxHP)
        {
            hp = maxHP;
        }

        public void TakeDamage(float amt)
        {
            hp -= amt;
        }

        public bool IsAlive()
        {
            return hp > 0;
        }
    }
}
