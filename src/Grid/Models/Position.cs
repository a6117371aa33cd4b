/*
 * Mutable grid coordinate compared by value: two positions are equal when their X and Y are equal.
 */
namespace MatchThree.Grid.Models
{
    public class Position
    {
        private int x;
        private int y;

        public Position(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public int X
        {
            get { return x; }
            set { x = value; }
        }

        public int Y
        {
            get { return y; }
            set { y = value; }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (!(obj is Position))
            {
                return false;
            }

            Position other = obj as Position;
            return X == other.X && Y == other.Y;
        }

        /// <summary>
        /// Combines the coordinates as 31 * (31 + X) + Y, so (2, 3) gives 31 * 33 + 3 = 1026.
        /// Changing X or Y after a position is stored in a hashed collection leaves it filed under
        /// the old hash.
        /// </summary>
        public override int GetHashCode()
        {
            int prime = 31;
            int result = 1;
            result = prime * result + X;
            result = prime * result + Y;
            return result;
        }
    }
}
