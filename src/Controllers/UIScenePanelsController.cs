/*
 * Shows or hides the panel that marks endless mode as locked.
 */
using FS.Controllers;
using UnityEngine;

namespace MatchThree.Controllers
{
    public class UIScenePanelsController : AbstractController<UIScenePanelsController>
    {
        [SerializeField] private GameObject endlessLockedPanel = default;

        public void EndlessLockedPanelSetActive(bool active)
        {
            endlessLockedPanel.SetActive(active);
        }
    }
}
