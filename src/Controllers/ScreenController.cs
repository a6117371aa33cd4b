using FS.Controllers;
using UnityEngine;
namespace MatchThree.Controllers
{
    public class ScreenController : AbstractController<ScreenController>
    {
        protected override void Awake()
        {
            base.Awake();
            UpdateScale();
            DontDestroyOnLoad(this);
        }

        public void UpdateScale()
        {
            // Caps the frame rate at 60 for the whole session, since this object is kept across
            // scenes.
            Application.targetFrameRate = 60;
        }
    }
}
