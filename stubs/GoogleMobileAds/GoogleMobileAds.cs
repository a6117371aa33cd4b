// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): no ad network is reached, so ads
// never fill and raise no events, unless a test sets AdRequest.TestFill.
using System;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Bottom }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class Reward : EventArgs
    {
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class AdRequest
    {
        /// <summary>Stand-in only: a test sets this to make every later load fill.</summary>
        public static bool TestFill;

        public class Builder
        {
            public Builder TagForChildDirectedTreatment(bool childDirected) { return this; }
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public BannerView(string adUnitId, AdSize size, AdPosition position) { }

        public void LoadAd(AdRequest request)
        {
            if (AdRequest.TestFill)
            {
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Hide() { }
        public void Destroy() { }
    }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        private bool loaded;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request) { loaded = AdRequest.TestFill; }
        public bool IsLoaded() { return loaded; }

        /// <summary>
        /// In this stub, OnAdOpening and OnAdClosed both fire inside Show. In the SDK, closing
        /// waits until the player dismisses the ad.
        /// </summary>
        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy() { loaded = false; }
    }

    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        private bool loaded;

        public void LoadAd(AdRequest request, string adUnitId) { loaded = AdRequest.TestFill; }
        public bool IsLoaded() { return loaded; }

        /// <summary>
        /// In this stub, OnAdOpening, OnAdRewarded and OnAdClosed all fire inside Show, with no
        /// video played. In the SDK they arrive as the video opens, completes and is dismissed.
        /// </summary>
        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdRewarded?.Invoke(this, new Reward());
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
