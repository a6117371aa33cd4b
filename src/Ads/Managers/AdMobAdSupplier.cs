/*
 * Serves banner, interstitial and rewarded video ads through the Google Mobile Ads SDK as one
 * concrete AdSupplier. The base class decides when to request or show a placement. This class
 * builds the SDK objects, loads them with an AdRequest carrying the child-directed tag, and
 * reports SDK events back through OnAdToggle and OnRequestedAdFailToLoad. Those base methods pause
 * the level, mute music and pass failed loads on to the next supplier. The rewarded video object
 * is the SDK's shared instance, and its handlers are wired once in the constructor; banner and
 * interstitial objects are rebuilt on every request with fresh handlers.
 */
using System;
using FS.Controllers;
using GoogleMobileAds.Api;
using MatchThree.Ads.Controllers;
using MatchThree.Controllers;
namespace MatchThree.Ads.Managers
{
    public class AdMobAdSupplier : AdSupplier
    {
        /// <summary>
        /// Passed to every AdRequest by CreateAdRequest as the child-directed treatment tag.
        /// </summary>
        private bool childDirected;
        private BannerView bannerView = null;
        private InterstitialAd interstitial = null;
        private RewardBasedVideoAd rewardBasedVideo = null;
        private System.Action onRewardVideoComplete;
        /// <summary>
        /// Remembered by RequestBanner so ShowBanner can request a fresh banner for the same ad
        /// unit without looking up the placement config again.
        /// </summary>
        private string bannerPlacementId;
        public delegate void OnAdDisplayed(AdsController.AdPlacement placement);
        /// <summary>
        /// Hooks the shared rewarded video instance once. Opening and closing drive OnAdToggle for
        /// REWARD_VIDEO. A reward calls the given callback when it is not null. A load failure
        /// hands the placement to the next supplier.
        /// </summary>
        public AdMobAdSupplier(Action onRewardVideoComplete)
        {
            this.onRewardVideoComplete = onRewardVideoComplete;
            this.rewardBasedVideo = RewardBasedVideoAd.Instance;
            this.rewardBasedVideo.OnAdOpening += (e, rwrd) => OnAdToggle(true, AdsController.AdPlacement.REWARD_VIDEO) ;
            this.rewardBasedVideo.OnAdClosed += (e, rwrd) => OnAdToggle(false, AdsController.AdPlacement.REWARD_VIDEO);
            this.rewardBasedVideo.OnAdRewarded += (e, rwrd) =>
            {
                if (onRewardVideoComplete != null)
                {
                    onRewardVideoComplete();
                }
            };
            this.rewardBasedVideo.OnAdFailedToLoad += (e, r) => OnRequestedAdFailToLoad(AdsController.AdPlacement.REWARD_VIDEO);
        }
        private AdRequest CreateAdRequest()
        {
            return new AdRequest.Builder()
                .TagForChildDirectedTreatment(childDirected)
                .Build();
        }
        public override void RequestBanner(string placementId, AdsController.AdPlacement placement)
        {
            bannerPlacementId = placementId;
            // An existing banner is hidden and destroyed before it is replaced by the new one.
            if (bannerView != null)
            {
                HideBanner();
                bannerView.Destroy();
            }
            // A smart-sized banner docked at the bottom of the screen.
            bannerView = new BannerView(placementId, AdSize.SmartBanner, AdPosition.Bottom);
            AdRequest adRequest = CreateAdRequest();
            // A banner that finishes loading after ToggleBanner(false) has run is hidden again.
            // Its shown state is reported from isBannerEnabled, so loading alone never marks a
            // disabled banner as showing.
            this.bannerView.OnAdLoaded += (e, msg) =>
            {
                if (!isBannerEnabled)
                {
                    HideBanner();
                }
                OnAdToggle(isBannerEnabled, placement);
            };
            // On failure the banner is hidden, the request moves to the next supplier, and the
            // placement is recorded as not showing.
            this.bannerView.OnAdFailedToLoad += (e, msg) =>
            {
                HideBanner();
                OnRequestedAdFailToLoad(placement);
                OnAdToggle(false, placement);
            };
            this.bannerView.LoadAd(adRequest);
        }
        /// <summary>
        /// Each call creates a new interstitial with its own handlers, and HasInterstitial stays
        /// false until that interstitial finishes loading.
        /// </summary>
        public override void RequestInterstitial(string placementId, AdsController.AdPlacement placement)
        {
            interstitial = new InterstitialAd(placementId);
            AdRequest request = CreateAdRequest();
            interstitial.OnAdOpening += (e, msg) => OnAdToggle(true, placement);
            interstitial.OnAdClosed += (e, msg) => OnAdToggle(false, placement);
            interstitial.OnAdFailedToLoad += (e, msg) => OnRequestedAdFailToLoad(placement);
            interstitial.LoadAd(request);
        }
        /// <summary>
        /// Only starts a load, because the rewarded video events were subscribed in the
        /// constructor; placement is not used here.
        /// </summary>
        public override void RequestVideo(string placementId, AdsController.AdPlacement placement)
        {
            AdRequest request = CreateAdRequest();
            rewardBasedVideo.LoadAd(request, placementId);
        }
        /// <summary>
        /// Showing a banner means requesting a new one. It becomes visible, and its state is
        /// reported, when its OnAdLoaded handler runs.
        /// </summary>
        protected override void ShowBanner()
        {
            if (AbstractController<GameDataController>.Instance.AdsDisabled)
            {
                return;
            }
            RequestBanner(bannerPlacementId, AdsController.AdPlacement.MAIN_BANNER);
        }
        protected override void HideBanner()
        {
            this.bannerView.Hide();
        }
        protected override void ShowInterstitial()
        {
            if (AbstractController<GameDataController>.Instance.AdsDisabled)
            {
                return;
            }
            interstitial.Show();
        }
        protected override void ShowVideo()
        {
            rewardBasedVideo.Show();
        }
        protected override bool HasVideo()
        {
            return rewardBasedVideo != null && rewardBasedVideo.IsLoaded();
        }
        /// <summary>
        /// Only checks that a banner view exists, not that it loaded, unlike the video and
        /// interstitial checks.
        /// </summary>
        protected override bool HasBanner()
        {
            return bannerView != null;
        }
        protected override bool HasInterstitial()
        {
            return interstitial != null && interstitial.IsLoaded();
        }
        /// <summary>
        /// Drops the SDK objects so that later Has checks return false and HasAdReady requests new
        /// ones.
        /// </summary>
        public override void CleanUp()
        {
            if (HasBanner())
            {
                bannerView.Destroy();
                bannerView = null;
            }
            if (HasInterstitial())
            {
                interstitial.Destroy();
                interstitial = null;
            }
            if (HasVideo())
            {
                rewardBasedVideo = null;
            }
        }
        public override AdsController.AdNetwork GetAdNetworkName()
        {
            return AdsController.AdNetwork.ADMOB;
        }
    }
}
