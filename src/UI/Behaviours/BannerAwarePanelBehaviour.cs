/*
 * Keeps a UI panel at one of two anchor positions, depending on whether the main banner ad is
 * showing. At Start it places the panel from the ads controller's current banner state, then
 * subscribes to ad toggle events so later changes move it. OnDestroy removes the same
 * subscription.
 */
using MatchThree.Ads.Controllers;
using MatchThree.UI.Events;
using System;
using UnityEngine;
using FS.Events;
using FS.Controllers;

namespace MatchThree.UI.Behaviours
{
    public class BannerAwarePanelBehaviour : MonoBehaviour
    {
        [SerializeField]
        private RectTransform positionWithBanner;

        [SerializeField]
        private RectTransform positionWithoutBanner;

        private Action<AdToggledEvent> onToggle;

        private RectTransform ownRect;

        public RectTransform OwnRect
        {
            get
            {
                if(ownRect == null)
                {
                    ownRect = GetComponent<RectTransform>();
                }

                return ownRect;
            }
        }

        private void Start()
        {
            if(onToggle == null)
            {
                onToggle = evnt =>
                {
                    // Toggle events for other ad placements, such as reward videos, leave the
                    // panel where it is.
                    if (evnt.Placement != AdsController.AdPlacement.MAIN_BANNER)
                    {
                        return;
                    }

                    if (evnt.IsShowing)
                    {
                        // Only the anchor's world position is copied; the panel's size and anchors
                        // stay unchanged.
                        OwnRect.position = positionWithBanner.position;
                    }
                    else
                    {
                        OwnRect.position = positionWithoutBanner.position;
                    }
                };

                // Places the panel immediately, since the subscription reacts only to toggles that
                // happen later.
                if (AdsController.Instance.IsShowingAd(AdsController.AdPlacement.MAIN_BANNER))
                {
                    OwnRect.position = positionWithBanner.position;
                }
                else
                {
                    OwnRect.position = positionWithoutBanner.position;
                }

                EventManager.Subscribe(onToggle);
            }
        }

        private void OnDestroy()
        {
            if (onToggle != null)
            {
                EventManager.Unsubscribe(onToggle);
            }
        }
    }
}
