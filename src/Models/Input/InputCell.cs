/*
 * Grid item for the input layer that only records whether it is clicked, starting unclicked.
 */
using MatchThree.Grid.Models;
using MatchThree.Grid;

namespace MatchThree.Models.Input
{
    public class InputCell : GridItem
    {
        private bool isClicked = false;
        public InputCell(int x, int y) : base(x, y)
        {
        }

        public bool IsClicked
        {
            get { return isClicked;  }
            set { isClicked = value; }
        }
    }
}
