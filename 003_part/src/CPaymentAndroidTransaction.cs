/// <summary>
/// Google Play purchase, copied field by field from a GooglePurchase on inventory query or
/// purchase.
/// </summary>
public class CPaymentAndroidTransaction : CPaymentTransaction
{
    public string PackageName;
    public string DeveloperPayload;
    public long PurchaseTime;
    public GooglePurchase.GooglePurchaseState State;
    public string Token;
    public string Signature;
    public string OriginalJson;
}
