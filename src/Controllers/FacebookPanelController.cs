using FS.Controllers;
using UnityEngine;

namespace MatchThree.Controllers
{
    /// <summary>
    /// Singleton that shows or hides the Facebook logout panel.
    /// </summary>
    public class FacebookPanelController : AbstractController<FacebookPanelController>
    {
        [SerializeField]
        private GameObject fbLogoutPanel;

        private void Start()
        {
            // FacebookController invokes both without a null check. Nothing is shown while the
            // login runs, and after a refused login the logged-out menu simply stays as it is.
            FacebookController.Instance.onLoginStart = delegate { };
            FacebookController.Instance.onLoginFail = delegate { };
        }

        public void SetLogoutPanelActive(bool active)
        {
            fbLogoutPanel.SetActive(active);
        }
    }
}
