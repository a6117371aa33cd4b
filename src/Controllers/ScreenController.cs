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
            // Sets the frame rate for the whole session, since this object is kept across scenes:
            // 60, or the battery saver's 30 (also after the saver is toggled, which calls this).
            Application.targetFrameRate = GameDataController.Instance.IsInBatterySave ? 30 : 60;
        }
    }
}
