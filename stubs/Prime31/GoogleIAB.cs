// Stand-in for Prime31's GoogleIAB (written fresh from the plug-in's documented behaviour): no billing service is rebuilt and it is kept plain. Nothing is ever paid: a purchase always fails (Google's response 6, error) unless a test's own call has set TestPurchaseResult; init without a key means no billing; queryInventory lists the SKUs asked for with no price. Results come as GoogleIABManager events on the next frame, as the plug-in's do.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31
{
	public static class GoogleIAB
	{
		// Google Play's response code for a plain error.
		const int BILLING_RESPONSE_RESULT_ERROR = 6;

		// Set only by a test's own call: the next purchaseProduct succeeds with this purchase (taken
		// once, then cleared). While null, every purchase fails unpaid.
		public static GooglePurchase TestPurchaseResult;

		static bool s_Supported;
		static bool s_Logging;
		// Purchases made through TestPurchaseResult and not consumed yet, by SKU.
		static readonly Dictionary<string, GooglePurchase> s_Owned = new Dictionary<string, GooglePurchase>();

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
		// price is not known without the store), and the purchases owned (test purchases not consumed).
		public static void queryInventory(string[] skus)
		{
			Note("queryInventory " + string.Join(",", skus ?? new string[0]));
			if (!s_Supported) { Engine.Post(() => GoogleIABManager.OnQueryInventoryFailed("billing not set up")); return; }
			var infos = (skus ?? new string[0]).Select(s => new GoogleSkuInfo { productId = s, title = s, description = "", price = "" }).ToList();
			var owned = s_Owned.Values.ToList();
			Engine.Post(() => GoogleIABManager.OnQueryInventorySucceeded(owned, infos));
		}

		// Ends in purchaseFailedEvent (unpaid), or in purchaseSucceededEvent with TestPurchaseResult
		// when a test has set it.
		public static void purchaseProduct(string sku, string developerPayload)
		{
			Note("purchaseProduct " + sku);
			GooglePurchase paid = TestPurchaseResult;
			TestPurchaseResult = null;
			if (s_Supported && paid != null)
			{
				s_Owned[sku] = paid;
				Engine.Post(() => GoogleIABManager.OnPurchaseSucceeded(paid));
			}
			else
				Engine.Post(() => GoogleIABManager.OnPurchaseFailed("not paid: no billing service here", BILLING_RESPONSE_RESULT_ERROR));
		}

		// Succeeds only for a purchase made through TestPurchaseResult and not consumed yet.
		public static void consumeProduct(string sku)
		{
			Note("consumeProduct " + sku);
			GooglePurchase p;
			if (sku != null && s_Owned.TryGetValue(sku, out p))
			{
				s_Owned.Remove(sku);
				Engine.Post(() => GoogleIABManager.OnConsumePurchaseSucceeded(p));
			}
			else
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
