namespace MatchThree.Models
{
    /// <summary>
    /// Power-ups the player owns and fires on the board; saved counts are keyed by these names.
    /// </summary>
    public enum PowerUp
    {
        ROW,
        COLUMN,
        BOMB,
        TYPE,
    }
}
