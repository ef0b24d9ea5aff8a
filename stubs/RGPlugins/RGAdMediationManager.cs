// Stands in for the maker's ad mediation (waterfall over ad networks). No network here: a show answers the
// callback at once with the fill, reward currency and amount the settings give for the placement; offline nothing fills.
using System.Text.Json.Nodes;
using UnityEngine;

namespace RGAdWaterfall {
	public static class RGAdMediationManager {
		public delegate void OnAdMediationProcessFinish(RGAdMediationResult result);

		public static void ShowInterstitialsAd(string placement, OnAdMediationProcessFinish callback) {
			Show(RGAdType.Interstitial, placement, callback);
		}

		public static void ShowOfferwallAd(string placement, OnAdMediationProcessFinish callback) {
			Show(RGAdType.Offerwall, placement, callback);
		}

		public static void ShowVideoRewardAd(string placement, OnAdMediationProcessFinish callback) {
			Show(RGAdType.VideoReward, placement, callback);
		}

		static void Show(RGAdType adType, string placement, OnAdMediationProcessFinish callback) {
			JsonNode ad = RGPlugins.ServiceSettings.Ad(placement);
			RGAdMediationResult result = new RGAdMediationResult(RGPlugins.ServiceSettings.Fills(placement), placement, RGAdSDK.None, adType, (string)ad["currency"], (float)ad["amount"]);
			Debug.Log("[ads] " + adType + " " + placement + ": " + (result.IsSuccess ? "shown, reward " + result.RewardAmount + " " + result.CurrencyName : "no fill"));
			callback(result);
		}
	}
}
