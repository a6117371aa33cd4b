using FS.Controllers;
using UnityEngine;

namespace MatchThree.Controllers
{
    /// <summary>
    /// Singleton that opens the level-selected panel for the level chosen on the map.
    /// </summary>
    public class LevelSelectedPanelController : AbstractController<LevelSelectedPanelController>
    {
        /// <summary>
        /// The panel carrying LevelSelectedPanelBehaviour.
        /// </summary>
        [SerializeField]
        private GameObject panel;

        [SerializeField]
        private GameObject mask;

        public void ShowPanel()
        {
            // The panel fills itself in OnEnable, which runs only on activation, so a panel that
            // is still open is switched off first to show the newly chosen level.
            panel.SetActive(false);
            mask.SetActive(true);
            panel.SetActive(true);
        }
    }
}
