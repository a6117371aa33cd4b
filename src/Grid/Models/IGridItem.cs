namespace MatchThree.Grid.Models
{
    /// <summary>
    /// Anything that sits in a grid slot and knows its column and row.
    /// </summary>
    public interface IGridItem
    {
        int GetX();
        int GetY();
        void SetX(int x);
        void SetY(int y);
    }
}
