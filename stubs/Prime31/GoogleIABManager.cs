// Stand-in for Prime31's GoogleIABManager (written fresh from the plug-in's documented behaviour): the static events through which GoogleIAB's results arrive (no billing service is rebuilt: GoogleIAB raises them; the purchase and consume successes never come).
using System;
using System.Collections.Generic;

namespace Prime31
{
	public static class GoogleIABManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		// error text, Google Play response code
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		internal static void OnBillingSupported() { billingSupportedEvent?.Invoke(); }
		internal static void OnBillingNotSupported(string error) { billingNotSupportedEvent?.Invoke(error); }
		internal static void OnQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { queryInventorySucceededEvent?.Invoke(purchases, skus); }
		internal static void OnQueryInventoryFailed(string error) { queryInventoryFailedEvent?.Invoke(error); }
		internal static void OnPurchaseFailed(string error, int response) { purchaseFailedEvent?.Invoke(error, response); }
		internal static void OnConsumePurchaseFailed(string error) { consumePurchaseFailedEvent?.Invoke(error); }
	}
}
