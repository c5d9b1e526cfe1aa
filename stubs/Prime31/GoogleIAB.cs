// Stand-in for Prime31's GoogleIAB (written fresh from the plug-in's documented behaviour): no billing service is rebuilt and it is kept plain. Nothing is ever paid: a purchase always fails (Google's response 6, error) and nothing is owned; init without a key means no billing; queryInventory lists the SKUs asked for with no price. Results come as GoogleIABManager events on the next frame, as the plug-in's do.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31
{
	public static class GoogleIAB
	{
		// Google Play's response code for a plain error.
		const int BILLING_RESPONSE_RESULT_ERROR = 6;

		static bool s_Supported;
		static bool s_Logging;

		// Binds to the billing service. Without a public key billing is reported as not supported;
		// the key itself is not checked (no service here to check it).
		public static void init(string publicKey)
		{
			s_Supported = !string.IsNullOrEmpty(publicKey);
			Note("init (key " + (s_Supported ? "given" : "missing") + ")");
			if (s_Supported) Engine.Post(GoogleIABManager.OnBillingSupported);
			else Engine.Post(() => GoogleIABManager.OnBillingNotSupported("no public key: billing not set up"));
		}

		// Signatures are verified by the store's library; there is none here.
		public static void setAutoVerifySignatures(bool shouldVerify) { }

		public static void enableLogging(bool shouldEnable) { s_Logging = shouldEnable; }

		// Answers with the SKUs asked for, each with its id as title and no price or description (a
		// price is not known without the store), and no purchase owned.
		public static void queryInventory(string[] skus)
		{
			Note("queryInventory " + string.Join(",", skus ?? new string[0]));
			if (!s_Supported) { Engine.Post(() => GoogleIABManager.OnQueryInventoryFailed("billing not set up")); return; }
			var infos = (skus ?? new string[0]).Select(s => new GoogleSkuInfo { productId = s, title = s, description = "", price = "" }).ToList();
			Engine.Post(() => GoogleIABManager.OnQueryInventorySucceeded(new List<GooglePurchase>(), infos));
		}

		// Always ends in purchaseFailedEvent: unpaid.
		public static void purchaseProduct(string sku, string developerPayload)
		{
			Note("purchaseProduct " + sku);
			Engine.Post(() => GoogleIABManager.OnPurchaseFailed("not paid: no billing service here", BILLING_RESPONSE_RESULT_ERROR));
		}

		// Nothing is owned, so nothing can be consumed.
		public static void consumeProduct(string sku)
		{
			Note("consumeProduct " + sku);
			Engine.Post(() => GoogleIABManager.OnConsumePurchaseFailed("item not owned: " + sku));
		}

		public static void unbindService()
		{
			Note("unbindService");
			s_Supported = false;
		}

		static void Note(string what)
		{
			if (s_Logging) Debug.Log("[GoogleIAB stand-in] " + what);
		}
	}
}
