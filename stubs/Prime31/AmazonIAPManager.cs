// Stands in for Prime31's AmazonIAPManager: the static events through which the Amazon IAP stand-in answers.
using System;
using System.Collections.Generic;

public class AmazonIAPManager
{
	/// <summary>
	/// This stub never raises itemDataRequestFailedEvent, purchaseSuccessfulEvent or
	/// purchaseUpdatesRequestFailedEvent, which the real SDK can.
	/// </summary>
	public static event Action itemDataRequestFailedEvent;
	public static event Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<AmazonReceipt> purchaseSuccessfulEvent;
	public static event Action purchaseUpdatesRequestFailedEvent;
	public static event Action<List<string>, List<AmazonReceipt>> purchaseUpdatesRequestSuccessfulEvent;
	public static event Action<bool> onSdkAvailableEvent;
	public static event Action<string> onGetUserIdResponseEvent;

	internal static void RaiseItemDataRequestFinished(List<string> _unavailableSkus, List<AmazonItem> _items)
	{
		if (itemDataRequestFinishedEvent != null)
			itemDataRequestFinishedEvent(_unavailableSkus, _items);
	}

	internal static void RaisePurchaseFailed(string _error)
	{
		if (purchaseFailedEvent != null)
			purchaseFailedEvent(_error);
	}

	internal static void RaisePurchaseUpdatesRequestSuccessful(List<string> _revokedSkus, List<AmazonReceipt> _receipts)
	{
		if (purchaseUpdatesRequestSuccessfulEvent != null)
			purchaseUpdatesRequestSuccessfulEvent(_revokedSkus, _receipts);
	}

	internal static void RaiseSdkAvailable(bool _isSandbox)
	{
		if (onSdkAvailableEvent != null)
			onSdkAvailableEvent(_isSandbox);
	}

	internal static void RaiseGetUserIdResponse(string _userId)
	{
		if (onGetUserIdResponseEvent != null)
			onGetUserIdResponseEvent(_userId);
	}
}
