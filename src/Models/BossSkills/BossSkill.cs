using System.Collections.Generic;
using MatchThree.Grid.Models;

namespace MatchThree.Models.BossSkills
{
    /// <summary>
    /// A boss spell: Cast picks the target cells when the spell starts, Fire applies it when the
    /// spell animation ends.
    /// </summary>
    public abstract class BossSkill
    {
        protected List<Cell> targets;

        public abstract void Cast(string type, int howMany);

        public abstract void Fire();
    }
}
