// Stand-in for Prime31's GooglePurchase and GoogleSkuInfo (written fresh from the plug-in's documented behaviour): plain data of a purchase and of a product (no billing service is rebuilt: no purchase is ever made).
namespace Prime31
{
	// A purchase as the store reports it (the game's handlers take it; the stand-in never makes one).
	public class GooglePurchase
	{
		public string productId { get; set; }
		public string orderId { get; set; }
		// The store's purchase data as JSON, and its signature.
		public string originalJson { get; set; }
		public string signature { get; set; }
	}

	// A product's details from the store.
	public class GoogleSkuInfo
	{
		public string productId { get; set; }
		public string title { get; set; }
		public string description { get; set; }
		// The formatted price, e.g. "¥120".
		public string price { get; set; }
	}
}
