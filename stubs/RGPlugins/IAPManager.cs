// Stands in for the maker's billing plugin. There is no store, so nothing is ever paid: a purchase calls
// onFailed, unless a test's own ApproveNextPurchaseForTest named that very product (then onSuccess, once).
using System;
using RGPlugins.Utilities;

namespace RGPlugins {
	public static class IAPManager {
		static string mApprovedProduct;

		public static void ApproveNextPurchaseForTest(string productId) {
			mApprovedProduct = productId;
		}

		public static void Purchase(string productId, Action<string, bool, bool> onSuccess, Action<string> onCanceled, Action<string> onFailed) {
			if (productId != null && productId == mApprovedProduct) {
				mApprovedProduct = null;
				string orderId = Guid.NewGuid().ToString("N");
				RGPluginsLogs.Log("IAP: " + productId + " approved by a test, order " + orderId);
				onSuccess(orderId, true, true);
				return;
			}
			RGPluginsLogs.Log("IAP: " + productId + " not paid, there is no store");
			onFailed("No store: " + productId + " was not paid");
		}
	}
}
