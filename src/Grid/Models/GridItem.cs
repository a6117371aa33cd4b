/*
 * Represents a grid coordinate whose x and y fields are mirrored in a Position object, with
 * equality and hashing based on the coordinates alone. The X and Y setters keep both copies in
 * step, and SetX and SetY route through those setters.
 */
namespace MatchThree.Grid.Models
{
    public class GridItem : IGridItem
    {
        private int x;
        private int y;
        private Models.Position position;

        public GridItem(int x, int y)
        {
            this.x = x;
            this.y = y;
            this.position = new Models.Position(x, y);
        }

        public int X
        {
            get
            {
                return x;
            }

            set
            {
                // Updating position here keeps Position in step with X; writing only the field
                // would leave the two apart.
                x = value;
                position.X = value;
            }
        }

        public int Y
        {
            get
            {
                return y;
            }

            set
            {
                y = value;
                position.Y = value;
            }
        }

        public Models.Position Position
        {
            get
            {
                return position;
            }
        }

        /// <summary>
        /// Any GridItem at the same X and Y counts as equal, including a subclass instance,
        /// whatever else differs.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (!(obj is GridItem))
            {
                return false;
            }

            GridItem ogi = obj as GridItem;

            return this.X == ogi.X && this.Y == ogi.Y;
        }

        /// <summary>
        /// Computes 31 * (31 + X) + Y, so X 2 and Y 3 give 1026. The hash derives from the mutable
        /// coordinates, so changing X or Y after using the item as a hash set entry or dictionary
        /// key changes its hash.
        /// </summary>
        public override int GetHashCode()
        {
            int prime = 31;
            int result = 1;
            result = prime * result + X;
            result = prime * result + Y;

            return result;
        }

        public int GetX()
        {
            return x;
        }

        public int GetY()
        {
            return y;
        }

        public void SetX(int x)
        {
            this.X = x;
        }

        public void SetY(int y)
        {
            this.Y = y;
        }
    }
}
