using MatchThree.Controllers.Grid;

namespace MatchThree.Models.BossSkills
{
    /// <summary>
    /// Freezes cells of the type the quests need that are not frozen yet.
    /// </summary>
    public class FreezeCells : BossSkill
    {
        public override void Cast(string type, int howMany)
        {
            targets = MatchGridController.Instance.Grid.GetNonFrozenCellsOfType(type, howMany);
        }

        public override void Fire()
        {
            MatchGridController.Instance.Grid.FreezeCells(targets);
        }
    }
}
