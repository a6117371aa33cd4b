// Stand-in for the Audience Network ads SDK (AudienceNetwork, AudienceNetwork.Utility): no ad
// network is reached, so ads never fill and no callback runs, unless a test sets AdSettings.TestFill.
using System.Collections;
using UnityEngine;

namespace AudienceNetwork
{
    public delegate void FBAdViewBridgeCallback();
    public delegate void FBAdViewBridgeErrorCallback(string error);

    public static class AdSettings
    {
        /// <summary>Stand-in only: a test sets this to make every later load fill.</summary>
        public static bool TestFill;
    }

    public enum AdSize { BANNER_HEIGHT_50 }

    public class AdView
    {
        public FBAdViewBridgeCallback AdViewDidLoad;
        public FBAdViewBridgeErrorCallback AdViewDidFailWithError;
        public AdView(string placementId, AdSize size) { }
        public void Register(GameObject gameObject) { }

        public void LoadAd()
        {
            if (AdSettings.TestFill)
            {
                AdViewDidLoad?.Invoke();
            }
        }

        public bool Show(double y) { return AdSettings.TestFill; }
        public void Dispose() { }
    }

    public class InterstitialAd
    {
        public FBAdViewBridgeCallback InterstitialAdDidLoad;
        public FBAdViewBridgeCallback InterstitialAdDidClose;
        public FBAdViewBridgeErrorCallback InterstitialAdDidFailWithError;

        private bool loaded;

        public InterstitialAd(string placementId) { }
        public void Register(GameObject gameObject) { }

        public void LoadAd()
        {
            loaded = AdSettings.TestFill;
            if (loaded)
            {
                InterstitialAdDidLoad?.Invoke();
            }
        }

        /// <summary>
        /// In this stub, a filled interstitial closes inside Show and fires InterstitialAdDidClose
        /// at once. The SDK reports the close only when the player dismisses the ad.
        /// </summary>
        public bool Show()
        {
            if (!loaded)
            {
                return false;
            }
            loaded = false;
            InterstitialAdDidClose?.Invoke();
            return true;
        }

        public void Dispose() { }
    }

    public class RewardedVideoAd
    {
        public FBAdViewBridgeCallback RewardedVideoAdDidLoad;
        public FBAdViewBridgeCallback RewardedVideoAdWillLogImpression;
        public FBAdViewBridgeCallback RewardedVideoAdDidClick;
        public FBAdViewBridgeCallback RewardedVideoAdDidClose;
        public FBAdViewBridgeCallback RewardedVideoAdComplete;
        public FBAdViewBridgeErrorCallback RewardedVideoAdDidFailWithError;

        private bool loaded;
        private GameObject dock;

        public RewardedVideoAd(string placementId) { }
        public void Register(GameObject gameObject) { dock = gameObject; }

        public void LoadAd()
        {
            loaded = AdSettings.TestFill;
            if (loaded)
            {
                RewardedVideoAdDidLoad?.Invoke();
            }
        }

        public bool Show()
        {
            if (!loaded)
            {
                return false;
            }
            loaded = false;
            // As the SDK does, the video plays after Show returns and reports back on a later frame.
            dock.GetComponent<MonoBehaviour>().StartCoroutine(Played());
            return true;
        }

        /// <summary>
        /// RewardedVideoAdWillLogImpression and RewardedVideoAdDidClick never fire in this stub.
        /// The SDK logs an impression when the video shows.
        /// </summary>
        private IEnumerator Played()
        {
            yield return null;
            RewardedVideoAdComplete?.Invoke();
            RewardedVideoAdDidClose?.Invoke();
        }

        public void Dispose() { }
    }
}

namespace AudienceNetwork.Utility
{
    public static class AdUtility
    {
        public static double height() { return Screen.height; }
    }
}
