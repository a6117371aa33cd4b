/*
 * Base grid item that carries match state: the MatchInfo it belongs to, the cell it last swapped
 * with, and whether it can still fold. IsMatchable returns false and the Match and UnMatch hooks
 * do nothing, so an item stays unmatchable unless a subclass overrides them.
 */
using MatchThree.Models;

namespace MatchThree.Grid.Models 
{
    public class MatchableGridItem : GridItem
    {
        protected MatchInfo<Cell> matchInfo;
        private Cell lastSwappedWith;
        private bool isFoldable = true;

        public MatchableGridItem(int x, int y) : base(x, y) { }

        public Cell LastSwappedWith
        {
            get
            {
                return lastSwappedWith;
            }
            set { lastSwappedWith = value; }
        }

        public MatchInfo<Cell> MatchInfo
        {
            get
            {
                return matchInfo;
            }

            set { matchInfo = value; }
        }

        /// <summary>
        /// Derived only from matchInfo, so setting MatchInfo to null marks the item as unmatched.
        /// </summary>
        public bool IsMatched => matchInfo != null;
        
        public virtual bool IsMatchable() { return false; }
        public virtual void Match(MatchInfo<Cell> matchInfo) {}
        public virtual void UnMatch() { }

        public void Fold() 
        {
            isFoldable = false;
        }

        public bool IsFoldable
        {
            get { return isFoldable; }
            set { isFoldable = value; }
        }
    }
}
