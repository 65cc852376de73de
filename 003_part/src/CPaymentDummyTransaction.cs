/// <summary>
/// Dummy transaction class fot CPaymentDummyManager
/// extends from base class
/// </summary>
public class CPaymentDummyTransaction : CPaymentTransaction
{
    /// <summary>
    /// Built as "receipt_" followed by the product identifier.
    /// </summary>
    public string Receipt;
}
