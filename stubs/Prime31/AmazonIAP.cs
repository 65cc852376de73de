// Stands in for Prime31's AmazonIAP (Amazon In-App Purchasing): a local sandbox store that lists the products asked for and takes no payment.
using System.Collections.Generic;

public static class AmazonIAP
{
	private const string UserId = "local.user";

	/// <summary>
	/// The local SDK reports itself (sandbox), the user and the purchase history (no revoked items,
	/// no entitlements), then lists every product asked for.
	/// </summary>
	public static void initiateItemDataRequest(string[] _skus)
	{
		AmazonIAPManager.RaiseSdkAvailable(true);
		AmazonIAPManager.RaiseGetUserIdResponse(UserId);
		AmazonIAPManager.RaisePurchaseUpdatesRequestSuccessful(new List<string>(), new List<AmazonReceipt>());

		List<AmazonItem> items = new List<AmazonItem>();
		foreach (string sku in _skus ?? new string[0])
		{
			AmazonItem item = new AmazonItem();
			item.sku = sku;
			item.title = sku;
			item.description = string.Empty;
			item.price = "0.99 €";
			item.type = "CONSUMABLE";
			item.smallIconUrl = string.Empty;
			items.Add(item);
		}
		AmazonIAPManager.RaiseItemDataRequestFinished(new List<string>(), items);
	}

	/// <summary>No payment is taken here, so every purchase ends unpaid.</summary>
	public static void initiatePurchaseRequest(string _sku)
	{
		AmazonIAPManager.RaisePurchaseFailed("Purchase of " + _sku + " not paid: this store takes no payment");
	}
}
