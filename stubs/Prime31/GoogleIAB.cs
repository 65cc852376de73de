// Stands in for Prime31's GoogleIAB (Google Play In-App Billing): a local store that lists the products asked for and takes no payment; only a test's own call completes a purchase.
using System;
using System.Collections.Generic;

public static class GoogleIAB
{
	private const string PackageName = "local.store";

	private static bool s_Initialized;
	// Purchases the store holds for this user until they are consumed.
	private static readonly List<GooglePurchase> s_Owned = new List<GooglePurchase>();
	private static int s_LastOrder;

	public static void init(string _publicKey)
	{
		s_Initialized = true;
		GoogleIABManager.RaiseBillingSupported();
	}

	/// <summary>Answers with the owned purchases and a listing for each product asked for.</summary>
	public static void queryInventory(string[] _skus)
	{
		if (!s_Initialized)
		{
			GoogleIABManager.RaiseQueryInventoryFailed("Billing is not initialized");
			return;
		}
		List<GoogleSkuInfo> products = new List<GoogleSkuInfo>();
		foreach (string sku in _skus ?? new string[0])
		{
			GoogleSkuInfo info = new GoogleSkuInfo();
			info.productId = sku;
			info.title = sku;
			info.description = string.Empty;
			info.price = "0.99 €";
			info.priceCurrencyCode = "EUR";
			info.type = "inapp";
			products.Add(info);
		}
		GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(s_Owned), products);
	}

	/// <summary>No payment is taken here, so every purchase ends unpaid.</summary>
	public static void purchaseProduct(string _sku)
	{
		if (!s_Initialized)
		{
			GoogleIABManager.RaisePurchaseFailed("Billing is not initialized");
			return;
		}
		GoogleIABManager.RaisePurchaseFailed("Purchase of " + _sku + " not paid: this store takes no payment");
	}

	public static void consumeProduct(string _sku)
	{
		GooglePurchase purchase = s_Owned.Find(p => p.productId == _sku);
		if (purchase == null)
		{
			GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + _sku);
			return;
		}
		s_Owned.Remove(purchase);
		GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase);
	}

	/// <summary>
	/// For tests only: the store completes a paid purchase of _sku, keeps it as owned until it is
	/// consumed, and reports it through GoogleIABManager.purchaseSucceededEvent.
	/// </summary>
	public static GooglePurchase SimulatePurchaseSucceeded(string _sku)
	{
		s_LastOrder++;
		GooglePurchase purchase = new GooglePurchase();
		purchase.packageName = PackageName;
		purchase.orderId = "local." + s_LastOrder;
		purchase.productId = _sku;
		purchase.developerPayload = string.Empty;
		purchase.purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		purchase.purchaseState = GooglePurchase.GooglePurchaseState.Purchased;
		purchase.purchaseToken = "token." + s_LastOrder;
		purchase.signature = string.Empty;
		Dictionary<string, object> json = new Dictionary<string, object>();
		json["orderId"] = purchase.orderId;
		json["packageName"] = purchase.packageName;
		json["productId"] = purchase.productId;
		json["purchaseTime"] = purchase.purchaseTime;
		json["purchaseState"] = (int)purchase.purchaseState;
		json["developerPayload"] = purchase.developerPayload;
		json["purchaseToken"] = purchase.purchaseToken;
		purchase.originalJson = Prime31.Json.encode(json);
		s_Owned.Add(purchase);
		GoogleIABManager.RaisePurchaseSucceeded(purchase);
		return purchase;
	}
}
