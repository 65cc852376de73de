// Stands in for Prime31's GoogleIABManager: the static events through which the Google Play billing stand-in answers.
using System;
using System.Collections.Generic;

public class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	/// <summary>
	/// Never raised by this stub, whose init always reports billing as supported.
	/// </summary>
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void RaiseBillingSupported()
	{
		if (billingSupportedEvent != null)
			billingSupportedEvent();
	}

	internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> _purchases, List<GoogleSkuInfo> _skus)
	{
		if (queryInventorySucceededEvent != null)
			queryInventorySucceededEvent(_purchases, _skus);
	}

	internal static void RaiseQueryInventoryFailed(string _error)
	{
		if (queryInventoryFailedEvent != null)
			queryInventoryFailedEvent(_error);
	}

	internal static void RaisePurchaseSucceeded(GooglePurchase _purchase)
	{
		if (purchaseSucceededEvent != null)
			purchaseSucceededEvent(_purchase);
	}

	internal static void RaisePurchaseFailed(string _error)
	{
		if (purchaseFailedEvent != null)
			purchaseFailedEvent(_error);
	}

	internal static void RaiseConsumePurchaseSucceeded(GooglePurchase _purchase)
	{
		if (consumePurchaseSucceededEvent != null)
			consumePurchaseSucceededEvent(_purchase);
	}

	internal static void RaiseConsumePurchaseFailed(string _error)
	{
		if (consumePurchaseFailedEvent != null)
			consumePurchaseFailedEvent(_error);
	}
}
