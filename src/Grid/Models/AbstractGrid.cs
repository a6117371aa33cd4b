namespace MatchThree.Grid.Models
{
    /// <summary>
    /// One layer of the compound board. CompoundGrid creates, clears, updates and asks every layer
    /// in turn, and a swap needs the consent of all of them.
    /// </summary>
    public abstract class AbstractGrid
    {
        public abstract bool IsBoardBusy();

        /// <summary>
        /// CompoundGrid calls this through the base type with two arguments, so this default range
        /// of 1 is the one the overrides receive.
        /// </summary>
        public virtual bool CanSwap(Position positionOne, Position positionTwo, int swapRange = 1)
        {
            return true;
        }

        public virtual void Create()
        {
        }

        public virtual void Clear()
        {
        }

        public virtual void OnFrameUpdate()
        {
        }
    }
}
