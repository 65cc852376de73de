// Stands in for Prime31's GooglePurchase: a purchase as the Google Play billing stand-in reports it.
public class GooglePurchase
{
	public enum GooglePurchaseState
	{
		Purchased,
		Canceled,
		Refunded
	}

	public string packageName;
	public string orderId;
	public string productId;
	public string developerPayload;
	public long purchaseTime;
	public GooglePurchaseState purchaseState;
	public string purchaseToken;
	public string signature;
	public string originalJson;
}
