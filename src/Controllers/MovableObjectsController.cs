using System.Collections.Generic;
using FS.Controllers;
using MatchThree.Behaviours;

namespace MatchThree.Controllers
{
    /// <summary>
    /// Moves every registered object once a frame, since movers have no Update of their own. Pooled
    /// cells register once at preload and live across scenes, so this controller does too.
    /// </summary>
    public class MovableObjectsController : AbstractController<MovableObjectsController>
    {
        private List<MovableObjectBehaviour> behaviours = new List<MovableObjectBehaviour>();

        public void AddBehaviour(MovableObjectBehaviour behaviour)
        {
            behaviours.Add(behaviour);
        }

        public void RemoveBehaviour(MovableObjectBehaviour behaviour)
        {
            behaviours.Remove(behaviour);
        }

        /// <summary>
        /// Runs over a copy, so a mover may register or leave while the others are updated.
        /// </summary>
        void Update()
        {
            foreach (MovableObjectBehaviour behaviour in behaviours.ToArray())
            {
                behaviour.FrameUpdate();
            }
        }
    }
}
