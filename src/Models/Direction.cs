/*
 * Names the four grid headings as integer constants, each with a shared instance, and compares
 * Direction objects by heading value only. Grid2D switches on Heading, so any instance carrying
 * one of these four values behaves like the matching shared one.
 */
namespace MatchThree.Models
{
    public class Direction
    {
        public const int HEADING_UP = 0;
        public const int HEADING_DOWN = 1;
        public const int HEADING_LEFT = 4;
        public const int HEADING_RIGHT = 5;

        public static Direction UP = new Direction(HEADING_UP);
        public static Direction DOWN = new Direction(HEADING_DOWN);
        public static Direction LEFT = new Direction(HEADING_LEFT);
        public static Direction RIGHT = new Direction(HEADING_RIGHT);

        private int heading;

        public Direction(int heading)
        {
            this.heading = heading;
        }

        public int Heading
        {
            get
            {
                return heading;
            }
        }

        /// <summary>
        /// Two separate instances with the same heading, such as new Direction(HEADING_UP) and UP,
        /// are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || (!(obj is Direction)))
            {
                return false;
            }

            if (this == obj)
            {
                return true;
            }

            Direction otherDirection = obj as Direction;
            return this.Heading == otherDirection.Heading;
        }

        /// <summary>
        /// Hashing the heading alone keeps hash codes consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return heading.GetHashCode();
        }
    }
}
