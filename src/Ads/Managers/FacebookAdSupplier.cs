/*
 * Puts the Audience Network banner, interstitial and rewarded video ads behind the AdSupplier
 * interface. Each Request method builds a new ad object, registers it on the dock GameObject,
 * wires callbacks and starts loading. The callbacks set the ready flags that the Has methods
 * return, and report results through OnAdToggle and OnRequestedAdFailToLoad. The Show and Hide
 * overrides display a loaded ad and clear its flag. A banner is instead rebuilt on every show or
 * hide from the placement id kept by the last RequestBanner call, so RequestBanner must run first.
 */
using AudienceNetwork;
using AudienceNetwork.Utility;
using FS.Controllers;
using MatchThree.Ads.Controllers;
using MatchThree.Controllers;
using System;
using UnityEngine;

namespace MatchThree.Ads.Managers
{
    public class FacebookAdSupplier : AdSupplier
    {
        /// <summary>
        /// Only bannerRequestCount is checked against this cap, and nothing here lowers it. The cap
        /// therefore limits retries across every banner request this instance makes, not per
        /// request.
        /// </summary>
        private static int BANNER_RETRY_COUNT = 3;
        private int bannerRequestCount;
        private GameObject dock;

        private AdView bannerView;
        private InterstitialAd interstitialAd;
        private bool isInterstitialReady;
        private RewardedVideoAd rewardedVideoAd;
        private bool isVideoReady;
        private Action onRewardVideoComplete;
        private bool childDirected = true;
        /// <summary>
        /// Kept so that ShowBanner and HideBanner can rebuild the banner without being given the id
        /// again.
        /// </summary>
        private string bannerPlacementId;

        public FacebookAdSupplier(GameObject dock, Action onRewardVideoComplete) : base()
        {
            this.dock = dock;
            this.onRewardVideoComplete = onRewardVideoComplete;
        }

        public override void RequestBanner(
            string placementId, AdsController.AdPlacement placement)
        {
            bannerView = new AdView(placementId, AdSize.BANNER_HEIGHT_50);
            AdView requestedView = bannerView;
            bannerPlacementId = placementId;
            bannerView.Register(dock);
            // The banner is shown only if isBannerEnabled is true when loading finishes.
            // OnAdToggle reports that flag either way, so a banner that loads while disabled is
            // reported as off.
            bannerView.AdViewDidLoad = () =>
            {
                if (this.isBannerEnabled)
                {
                    bannerView.Show(AdUtility.height());
                }
                OnAdToggle(isBannerEnabled, placement);
            };
            bannerView.AdViewDidFailWithError = (string error) =>
            {
                OnAdToggle(false, placement);
                // The view that failed, not a newer one in bannerView, is disposed before retrying,
                // because RequestBanner replaces bannerView with a new instance.
                requestedView.Dispose();
                // Trace: bannerRequestCount is 0 at the first failure. Failures at counts 0, 1 and
                // 2 each increment it and retry. At count 3 the test 3 > 3 fails, so four loads in
                // all end in OnRequestedAdFailToLoad.
                if (BANNER_RETRY_COUNT > bannerRequestCount)
                {
                    bannerRequestCount++;
                    RequestBanner(placementId, placement);
                }
                else
                {
                    OnRequestedAdFailToLoad(placement);
                }
            };
            bannerView.LoadAd();
        }

        public override void RequestInterstitial(
            string placementId, AdsController.AdPlacement placement)
        {
            // Each call replaces interstitialAd, so only the latest request can be shown.
            // HasInterstitial stays false until this instance's load callback fires.
            interstitialAd = new InterstitialAd(placementId);
            interstitialAd.Register(dock);
            interstitialAd.InterstitialAdDidClose = () =>
            {
                OnAdToggle(false, placement);
            };
            interstitialAd.InterstitialAdDidLoad = () =>
            {
                isInterstitialReady = true;
            };
            // A failed load clears readiness, so HasInterstitial reports nothing to show after a
            // failure.
            interstitialAd.InterstitialAdDidFailWithError = (string error) =>
            {
                isInterstitialReady = false;
                OnRequestedAdFailToLoad(placement);
            };
            interstitialAd.LoadAd();
        }

        public override void RequestVideo(
            string placementId, AdsController.AdPlacement placement)
        {
            rewardedVideoAd = new RewardedVideoAd(placementId);
            rewardedVideoAd.Register(dock);
            rewardedVideoAd.RewardedVideoAdDidLoad = () =>
            {
                isVideoReady = true;
            };
            rewardedVideoAd.RewardedVideoAdDidFailWithError = (string error) =>
            {
                isVideoReady = false;
                OnRequestedAdFailToLoad(placement);
            };
            // Impression and click events are accepted and ignored.
            rewardedVideoAd.RewardedVideoAdWillLogImpression = () => { };
            rewardedVideoAd.RewardedVideoAdDidClick = () => { };
            rewardedVideoAd.RewardedVideoAdDidClose = () =>
            {
                OnAdToggle(false, placement);
            };
            // The reward callback fires only on completion, not on close, so skipping the video
            // gives no reward. It is paid before the toggle, which closes the continue panel.
            rewardedVideoAd.RewardedVideoAdComplete = () =>
            {
                if (this.onRewardVideoComplete != null)
                {
                    this.onRewardVideoComplete();
                }
                OnAdToggle(false, placement);
            };
            rewardedVideoAd.LoadAd();

        }

        protected override void ShowBanner()
        {
            if (GameDataController.Instance.AdsDisabled)
            {
                return;
            }
            Debug.Log("FB show " + this.isBannerEnabled);
            // Showing builds a fresh banner each time, disposing the one it replaces, and needs a
            // placement id from an earlier RequestBanner call.
            if (bannerView != null)
            {
                bannerView.Dispose();
            }
            RequestBanner(bannerPlacementId, AdsController.AdPlacement.MAIN_BANNER);
        }

        protected override void HideBanner()
        {
            // Hiding disposes the current banner and at once requests a replacement. The new
            // banner becomes visible on load only if isBannerEnabled is true by then.
            bannerView.Dispose();
            RequestBanner(bannerPlacementId, AdsController.AdPlacement.MAIN_BANNER);
        }

        protected override void ShowInterstitial()
        {
            if (GameDataController.Instance.AdsDisabled)
            {
                return;
            }
            // The ready flag is cleared on show, so a second show needs a new RequestInterstitial.
            // OnAdToggle(true) here is matched by OnAdToggle(false) in the close callback.
            interstitialAd.Show();
            isInterstitialReady = false;
            OnAdToggle(true, AdsController.AdPlacement.MAIN_INTERSTITIAL);
        }

        protected override void ShowVideo()
        {
            // Unlike ShowBanner and ShowInterstitial, this does not check AdsDisabled, so rewarded
            // videos still play when ads are disabled.
            rewardedVideoAd.Show();
            isVideoReady = false;
            OnAdToggle(true, AdsController.AdPlacement.REWARD_VIDEO);
        }

        protected override bool HasVideo()
        {
            return isVideoReady;
        }

        protected override bool HasBanner()
        {
            // True whenever a banner object exists, even one that is still loading or has failed.
            return !(bannerView == null);
        }

        protected override bool HasInterstitial()
        {
            return isInterstitialReady;
        }

        public override void CleanUp()
        {
            // Disposes whichever ad objects were created; the fields keep their references
            // afterwards.
            if (bannerView != null)
            {
                bannerView.Dispose();
            }
            if (interstitialAd != null)
            {
                interstitialAd.Dispose();
            }
            if (rewardedVideoAd != null)
            {
                rewardedVideoAd.Dispose();
            }
        }

        public override AdsController.AdNetwork GetAdNetworkName()
        {
            return AdsController.AdNetwork.FACEBOOK;
        }
    }
}
