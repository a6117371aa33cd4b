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

        public void SetLogoutPanelActive(bool active)
        {
            fbLogoutPanel.SetActive(active);
        }
    }
}
