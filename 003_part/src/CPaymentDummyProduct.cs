/// <summary>
/// Dummy product class fot CPaymentDummyManager
/// extends from base class
/// </summary>
public class CPaymentDummyProduct : CPaymentProduct
{
}
