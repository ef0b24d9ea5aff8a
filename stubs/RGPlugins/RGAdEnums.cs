// Stands in for the maker's ad mediation enums: which network answered (none here) and the kind of ad.
namespace RGAdWaterfall {
	public enum RGAdSDK { None }

	public enum RGAdType { Interstitial, Offerwall, VideoReward }
}
