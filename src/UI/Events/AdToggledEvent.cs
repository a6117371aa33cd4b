/*
 * Event carrying a boolean IsShowing flag and an AdsController.AdPlacement value, both fixed at
 * construction and exposed through read-only properties.
 */
using FS.Events;
using UnityEngine;
using MatchThree.Ads.Controllers;

namespace MatchThree.UI.Events
{
    public class AdToggledEvent: Event
    {
        private bool isShowing;
        private AdsController.AdPlacement placement;

        public AdToggledEvent(bool isShowing, AdsController.AdPlacement placement)
        {
            this.isShowing = isShowing;
            this.placement = placement;
        }

        public AdsController.AdPlacement Placement{
            get{ return placement; }
        }

        public bool IsShowing{
            get{ return isShowing; }
        }
    }
}
