/*
 * Serves ads from several networks through per-network suppliers, using a weighted network list
 * for each placement. StartServing fills both lookup maps from placementsConf, builds the AdMob
 * and Facebook suppliers and requests one ad per configured placement. It must run once before any
 * method that reads placementConfigMap, because those index it directly. Each ad is requested from
 * and shown through the highest-weight network for its placement. In-game interstitials are
 * rationed in windows of ten requests. A rewarded ad refunds moves to the level.
 */
using System;
using System.Collections.Generic;
using FS.Controllers;
using MatchThree.Ads.Managers;
using MatchThree.Controllers;
using UnityEngine;

namespace MatchThree.Ads.Controllers
{
	public class AdsController : AbstractController<AdsController>
	{
		/// <summary>
		/// Size of the interstitial window: adsFrequency ads are shown for each block of this many
		/// ShowInGameInterstitial calls.
		/// </summary>
		const int ONE_IN_HOW_MANY = 10;

		public enum AdNetwork
		{
			ADMOB,
			FACEBOOK
		}

		public enum AdPlacement
		{
			MAIN_BANNER,
			MAIN_INTERSTITIAL,
			REWARD_VIDEO
		}

		[Serializable]
		public struct AdNetworkConfig
		{
			public AdNetwork adNetwork;
			public string androidPlacementId;
			public string iosPlacementId;
			/// <summary>
			/// Higher weight means higher priority, because GetInitialAdSupplier picks the largest
			/// weight.
			/// </summary>
			[Range(1, 100)] public int weight;

			public string PlacementId
			{
				get
				{
					// The iOS id on iOS devices, the Android id everywhere else.
					return Application.platform == RuntimePlatform.IPhonePlayer ? iosPlacementId : androidPlacementId;
				}
			}
		}

		[Serializable]
		public struct PlacementConfig
		{
			public AdPlacement placement;
			public AdNetworkConfig[] networkConfig;
		}
	
		private Dictionary<AdNetwork, AdSupplier> networkToSupplierMap = new Dictionary<AdNetwork, AdSupplier>();
		private Dictionary<AdPlacement, AdNetworkConfig[]> placementConfigMap = new Dictionary<AdPlacement, AdNetworkConfig[]>();
		private bool isServingAds;
		[SerializeField] private int movesToReward = 5;
		[Range(0, 10)]
		[SerializeField] private int adsFrequency = 5;
		private int totalInterstitialRequestAttempts = 0;
		private int adsToShow = 0;

		[SerializeField]
		private PlacementConfig[] placementsConf;

		public bool IsServingAds
		{
			get
			{
				// Both the serving flag and a reachable network are needed, so losing connectivity
				// pauses ads without calling CleanUp.
				return isServingAds && !Application.internetReachability.Equals(NetworkReachability.NotReachable);
			}
		}

		public int MovesToReward
		{
			get
			{
				return movesToReward;
			}
		}

		/// <summary>
		/// Asks every created supplier, not only the networks configured for this placement.
		/// </summary>
		public bool HasVideo(AdPlacement placement)
		{
			foreach(var supplier in networkToSupplierMap.Values)
			{
				if (supplier.HasAdReady(placement))
				{
					return true;
				}
			}

			return false;
		}

		public bool IsShowingAd(AdPlacement placement)
		{
			foreach (var supplier in networkToSupplierMap.Values)
			{
				if (supplier.IsShowingAd(placement))
				{
					return true;
				}
			}

			return false;
		}

		public void StartServing()
		{
			isServingAds = true;
			foreach(var config in placementsConf)
			{
				placementConfigMap.Add(config.placement, config.networkConfig);
			}
			AdMobAdSupplier adMobAdSupplier = new AdMobAdSupplier(HandleOnAdRewarded);
			FacebookAdSupplier facebookAdSupplier = new FacebookAdSupplier(gameObject, HandleOnAdRewarded);

			networkToSupplierMap.Add(AdNetwork.ADMOB, adMobAdSupplier);
			networkToSupplierMap.Add(AdNetwork.FACEBOOK, facebookAdSupplier);

			RequestAds();
		}

		/// <summary>
		/// Reads the given network's weight, then returns the first entry in config order with a
		/// strictly lower weight, which is not necessarily the next-highest one. With A=80, B=30
		/// and C=50 listed in that order, passing A returns B. It returns null when nothing is
		/// lower, and also when the network is not listed, since currWeight stays 0 and weights
		/// start at 1.
		/// </summary>
		public AdSupplier GetNextAdSupplier(AdPlacement placement, AdNetwork network)
		{
			int currWeight = 0;
			foreach (var networkConfig in placementConfigMap[placement])
			{
				if (networkConfig.adNetwork == network)
				{
					currWeight = networkConfig.weight;
					break;
				}
			}

			foreach (var networkConfig in placementConfigMap[placement])
			{
				if (networkConfig.weight < currWeight)
				{
					return networkToSupplierMap[networkConfig.adNetwork];
				}
			}

			return null;
		}

		void RequestAds()
		{
			foreach (var config in placementConfigMap)
			{
				AdPlacement placement = config.Key;
				AdSupplier adSupplier = GetInitialAdSupplier(placement);
				adSupplier.RequestAd(placement);
			}
		}

		/// <summary>
		/// Sorts a copy by weight, descending, and takes index 0. An empty networkConfig array
		/// throws here, and List.Sort is not stable, so equal weights may yield either network.
		/// </summary>
		public AdSupplier GetInitialAdSupplier(AdPlacement placement)
		{
			var placementConfigList = new List<AdNetworkConfig>(placementConfigMap[placement]);
			placementConfigList.Sort((AdNetworkConfig conf1, AdNetworkConfig conf2) => { return conf2.weight - conf1.weight; });

			return networkToSupplierMap[placementConfigList[0].adNetwork];
		}

		public AdNetworkConfig GetNetworkConfigForPlacement(AdPlacement placement, AdNetwork network)
		{
			var placementConfigList = new List<AdNetworkConfig>(placementConfigMap[placement]);
			foreach(var config in placementConfigList)
			{
				if (config.adNetwork == network)
				{
					return config;
				}
			}

			// An absent network yields a default struct: weight 0 and null ids.
			return new AdNetworkConfig();
		}

		public void ShowVideo(AdPlacement placement)
		{
			var supplier = GetInitialAdSupplier(placement);

			supplier.ShowAd(placement);
		}

		public void ShowRewardVideo()
		{
			AdPlacement placement = AdPlacement.REWARD_VIDEO;
			var supplier = GetInitialAdSupplier(placement);

			supplier.ShowAd(placement);
		}

		public void ShowInGameInterstitial(AdPlacement placementName)
		{
			if (!IsServingAds)
			{
				return;
			}

			// Opens a new window on the first call and again after every tenth, resetting the
			// attempt count and refilling the quota.
			if (totalInterstitialRequestAttempts % ONE_IN_HOW_MANY == 0)
			{
				adsToShow = adsFrequency;
				totalInterstitialRequestAttempts = 0;
			}

			// Computed before the increment, this counts the calls left in the window that may
			// still be skipped without missing the quota. It drops only when a call is skipped.
			// Example with adsFrequency 5: call 1 gives 10-0-5=5. If that call is skipped, call 2
			// gives 10-1-5=4. Once the value reaches 0, every call shows an ad until adsToShow
			// hits 0.
			int remainingRequests = ONE_IN_HOW_MANY - totalInterstitialRequestAttempts - adsToShow;

			totalInterstitialRequestAttempts += 1;

			if (adsToShow == 0)
			{
				return;
			}

			if (remainingRequests > 0)
			{
				int randomOneOf10 = UnityEngine.Random.Range(0, ONE_IN_HOW_MANY);
				// Range(0, 10) returns 0–9, so values 6–9 skip: a 4 in 10 chance while skipping is
				// still allowed.
				if (randomOneOf10 > 5)
				{
					return;
				}
			}

			adsToShow -= 1;
			var supplier = GetInitialAdSupplier(placementName);

			supplier.ShowAd(placementName);
		}

		public void HandleOnAdRewarded()
		{
			// Passed to both suppliers as their reward callback.
			LevelController.Instance.RefundMove(movesToReward);
		}

		public void ToggleBanner(bool toggle)
		{
			foreach (var supplier in networkToSupplierMap.Values)
			{
				// Only suppliers that report a ready banner are toggled.
				if (supplier.HasAdReady(AdPlacement.MAIN_BANNER))
				{
					supplier.ToggleBanner(toggle);	
				}
			}
		}

		public void CleanUp()
		{
			foreach(var supplier in networkToSupplierMap.Values)
			{
				// The maps are not cleared here, so StartServing cannot simply be called again:
				// its Add calls would hit existing keys.
				supplier.CleanUp();
			}

			isServingAds = false;
		}
	}
}
