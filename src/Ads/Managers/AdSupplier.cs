/*
 * Defines the shared flow for one ad network. Callers ask to request or show a placement, and this
 * class maps the placement to the network's placement id from AdsController and to the subclass's
 * Request, Show and Has methods. When an ad is not ready or fails to load, the same call moves on
 * to the supplier returned by AdsController.GetNextAdSupplier, forming a fallback chain across
 * networks. Subclasses report opening and closing through OnAdToggle. That method records the
 * per-placement showing state and fires AdToggledEvent; for non-banner placements it also pauses
 * the level and mutes the main theme while the ad is up.
 */
using FS.Controllers;
using MatchThree.Ads.Controllers;
using MatchThree.Controllers;
using MatchThree.UI.Events;
using System.Collections.Generic;

namespace MatchThree.Ads.Managers
{
    public abstract class AdSupplier
    {
        /// <summary>
        /// Set by ToggleBanner; subclasses read it to decide whether a banner that finishes loading
        /// stays visible.
        /// </summary>
        protected bool isBannerEnabled = false;
        /// <summary>
        /// Last showing state reported for each placement through OnAdToggle. A placement that was
        /// never reported counts as not showing in IsShowingAd.
        /// </summary>
        private Dictionary<AdsController.AdPlacement, bool> placementToActiveState = new Dictionary<AdsController.AdPlacement, bool>();
        public abstract void RequestBanner(string placementId, AdsController.AdPlacement placement);
        public abstract void RequestInterstitial(string placementId, AdsController.AdPlacement placement);
        public abstract void RequestVideo(string placementId, AdsController.AdPlacement placement);
        protected abstract void ShowBanner();
        protected abstract void HideBanner();
        protected abstract void ShowInterstitial();
        protected abstract void ShowVideo();
        protected abstract bool HasVideo();
        protected abstract bool HasBanner();
        protected abstract bool HasInterstitial();
        public abstract void CleanUp();
        public abstract AdsController.AdNetwork GetAdNetworkName();
        
        /// <summary>
        /// The state is recorded and the toggle event fired before the banner is shown or hidden.
        /// Listeners therefore see the change even when showing is skipped or the banner is still
        /// loading.
        /// </summary>
        public virtual void ToggleBanner (bool toggle)
        {
            isBannerEnabled = toggle;
            OnAdToggle(toggle, AdsController.AdPlacement.MAIN_BANNER);
            if (toggle)
            {
                ShowBanner();
            }
            else
            {
                HideBanner();
            }
        }
        public bool IsShowingAd(AdsController.AdPlacement placement)
        {
            return placementToActiveState.ContainsKey(placement) ? placementToActiveState[placement] : false;
        }
        /// <summary>
        /// Returns whether the network has the ad right now. As a side effect it starts a load when
        /// the ad is missing, so a false answer also prepares a later call. Placements outside the
        /// three handled cases return false without any request.
        /// </summary>
        public bool HasAdReady(AdsController.AdPlacement placement)
        {
            string placementId = AdsController.Instance.GetNetworkConfigForPlacement(placement, GetAdNetworkName()).PlacementId;
            switch (placement)
            {
                case AdsController.AdPlacement.MAIN_BANNER:
                    bool hasBanner = HasBanner();
                    if (!hasBanner)
                    {
                        RequestBanner(placementId, placement);
                    }
                    return hasBanner;
                case AdsController.AdPlacement.MAIN_INTERSTITIAL:
                    bool hasInterstitial = HasInterstitial();
                    if (!hasInterstitial)
                    {
                        RequestInterstitial(placementId, placement);
                    }
                    return hasInterstitial;
                case AdsController.AdPlacement.REWARD_VIDEO:
                    bool hasVideo = HasVideo();
                    if (!hasVideo)
                    {
                        RequestVideo(placementId, placement);
                    }
                    return hasVideo;
            }
            return false;
        }
        #region Calls
        /// <summary>
        /// For example, ShowAd(MAIN_INTERSTITIAL) with a loaded interstitial shows it and at once
        /// requests the next one. With none loaded, HasAdReady starts a load here and the call
        /// moves to the next supplier, which repeats the same check. The chain stops when
        /// GetNextAdSupplier returns null.
        /// </summary>
        public void ShowAd(AdsController.AdPlacement placement)
        {
            // Nothing is shown or passed on when ads are switched off globally or disabled for
            // this player.
            if (!AbstractController<AdsController>.Instance.IsServingAds || AbstractController<GameDataController>.Instance.AdsDisabled)
            {
                return;
            }
            string placementId = AdsController.Instance.GetNetworkConfigForPlacement(placement, GetAdNetworkName()).PlacementId;
            if (HasAdReady(placement))
            {
                switch (placement)
                {
                    case AdsController.AdPlacement.MAIN_BANNER:
                        ShowBanner();
                        break;
                    case AdsController.AdPlacement.MAIN_INTERSTITIAL:
                        ShowInterstitial();
                        // Requesting straight after showing keeps an interstitial loading for the
                        // next call; the reward video does the same below.
                        RequestInterstitial(placementId, placement);
                        break;
                    case AdsController.AdPlacement.REWARD_VIDEO:
                        ShowVideo();
                        RequestVideo(placementId, placement);
                        break;
                }
            }
            else
            {
                var nextAttempt = AbstractController<AdsController>.Instance.GetNextAdSupplier(placement, GetAdNetworkName());
                if (nextAttempt != null)
                {
                    nextAttempt.ShowAd(placement);
                }
            }
        }
        /// <summary>
        /// Unlike ShowAd, this checks only IsServingAds and not the player's AdsDisabled flag.
        /// </summary>
        public void RequestAd(AdsController.AdPlacement placement)
        {
            if (!AbstractController<AdsController>.Instance.IsServingAds)
            {
                return;
            }

            string placementId = AdsController.Instance.GetNetworkConfigForPlacement(placement, GetAdNetworkName()).PlacementId;
            switch (placement)
            {
                case AdsController.AdPlacement.MAIN_BANNER:
                    RequestBanner(placementId, placement);
                    break;
                case AdsController.AdPlacement.MAIN_INTERSTITIAL:
                    RequestInterstitial(placementId, placement);
                    break;
                case AdsController.AdPlacement.REWARD_VIDEO:
                    RequestVideo(placementId, placement);
                    break;
            }
        }
        /// <summary>
        /// Called by subclasses from SDK load-failure handlers. The failed request is retried on
        /// the next supplier, not on this one.
        /// </summary>
        public void OnRequestedAdFailToLoad (AdsController.AdPlacement placement)
        {
            var nextAttempt = AbstractController<AdsController>.Instance.GetNextAdSupplier(placement, GetAdNetworkName());
            if (nextAttempt != null)
            {
                nextAttempt.RequestAd(placement);
            }
        }
        public void OnAdToggle (bool isShowing, AdsController.AdPlacement placement)
        {
            // For a player with ads disabled, false is always recorded and broadcast, even when
            // the SDK reports an ad opening.
            isShowing = isShowing && !AbstractController<GameDataController>.Instance.AdsDisabled;
            //Using dictionary lookup for efficiency
            if (placementToActiveState.ContainsKey(placement))
            {
                placementToActiveState[placement] = isShowing;
            }
            else
            {
                placementToActiveState.Add(placement, isShowing);
            }
            FS.Events.EventManager.FireEvent(new AdToggledEvent(isShowing, placement));
            // Banners neither pause gameplay nor mute music; only the full-screen placements do.
            if (placement.Equals(AdsController.AdPlacement.MAIN_BANNER))
            {
                return;
            }
            // LevelController may be absent outside a level, so the pause is skipped in that case;
            // AudioController is used without such a check.
            if (LevelController.Instance != null)
            { 
                LevelController.Instance.IsPaused = isShowing;
            }
            AudioController.Instance.MuteMainTheme(isShowing);
        }
        #endregion
    }
}
