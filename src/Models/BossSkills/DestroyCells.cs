using MatchThree.Controllers.Grid;

namespace MatchThree.Models.BossSkills
{
    /// <summary>
    /// Destroys cells of the type the quests need.
    /// </summary>
    public class DestroyCells : BossSkill
    {
        public override void Cast(string type, int howMany)
        {
            targets = MatchGridController.Instance.Grid.GetCellsOfType(type, howMany);
        }

        public override void Fire()
        {
            MatchGridController.Instance.Grid.DestroyCells(targets);
        }
    }
}
