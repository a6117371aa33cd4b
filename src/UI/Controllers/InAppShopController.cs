/*
 * Opens and closes the in-app shop panel with chained animations. A shop button click plays "hide"
 * on the shop and boss level buttons, and the listener registered in Start opens the panel once
 * the shop button's hide finishes. Closing plays "hide" on the panel, and its completion listener
 * shows both buttons again. The middle pack is the whale pack when the "booster_pack" product is
 * owned, otherwise the starter pack. A mask stays active while the panel is open.
 */
using FS.Controllers;
using MatchThree.Behaviours;
using MatchThree.Controllers;
using UnityEngine;

namespace MatchThree.UI.Controllers
{
    public class InAppShopController : AbstractController<InAppShopController>
    {
        [SerializeField]
        private UnityAnimationBehaviour animatedInAppBtn;
        [SerializeField]
        private UnityAnimationBehaviour animatedBossLevelBtn;

        [SerializeField]
        private UnityAnimationBehaviour animatedInAppPanel;
        [SerializeField]
        private UnityAnimationBehaviour starterPackPanel;
        [SerializeField]
        private UnityAnimationBehaviour whalePackPanel;
        /// <summary>
        /// Not serialized and chosen on each open, so HideInAppPanel relies on an earlier
        /// ShowInAppPanel having set it.
        /// </summary>
        private UnityAnimationBehaviour middlePackPanel;

        [SerializeField]
        private GameObject mask;

        private void Start()
        {
            animatedInAppBtn.AddAnimationCompleteListener("hide", delegate 
            {
                ShowInAppPanel();
            });

            animatedInAppPanel.AddAnimationCompleteListener("hide", delegate
            {
                animatedInAppBtn.SetAnimation("show");
                animatedBossLevelBtn.SetAnimation("show");
            });
        }

        public void HandleShopBtnClick()
        {
            animatedInAppBtn.SetAnimation("hide");
            animatedBossLevelBtn.SetAnimation("hide");
        }

        private void ShowInAppPanel()
        {
            if (UnityIAPController.Instance.HasProduct("booster_pack"))
            {
                middlePackPanel = whalePackPanel;
            }
            else
            {
                middlePackPanel = starterPackPanel;
            }

            // An already active panel is reopened through its show animation.
            if (animatedInAppPanel.gameObject.activeInHierarchy)
            {
                animatedInAppPanel.SetAnimation("show");
                middlePackPanel.SetAnimation("show");
            }
            else
            {
                // On first open the objects are only activated; no show animation is set here.
                animatedInAppPanel.gameObject.SetActive(true);
                middlePackPanel.gameObject.SetActive(true);
            }
            mask.SetActive(true);
        }
        public void HideInAppPanel()
        {
            animatedInAppPanel.SetAnimation("hide");
            middlePackPanel.SetAnimation("hide");
            mask.SetActive(false);
            // With the battery saver the "hide" clips, which hide the panels, are skipped.
            if (!animatedInAppPanel.ShouldPlayAnimations)
            {
                animatedInAppPanel.gameObject.SetActive(false);
                middlePackPanel.gameObject.SetActive(false);
            }
        }
    }
}
