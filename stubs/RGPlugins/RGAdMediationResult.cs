// Stands in for the maker's ad mediation result handed to the show callbacks.
namespace RGAdWaterfall {
	/// <summary>
	/// Read-only outcome of one ad show; only the constructor sets its values.
	/// </summary>
	public class RGAdMediationResult {
		public bool IsSuccess { get; private set; }
		public string Placement { get; private set; }
		public RGAdSDK SDKEnum { get; private set; }
		public RGAdType SDKAdType { get; private set; }
		public string CurrencyName { get; private set; }
		public float RewardAmount { get; private set; }

		public RGAdMediationResult(bool isSuccess, string placement, RGAdSDK sdk, RGAdType adType, string currencyName, float rewardAmount) {
			IsSuccess = isSuccess;
			Placement = placement;
			SDKEnum = sdk;
			SDKAdType = adType;
			CurrencyName = currencyName;
			RewardAmount = rewardAmount;
		}
	}
}
