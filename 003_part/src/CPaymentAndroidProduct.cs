/// <summary>
/// Product carrying the Google Play SKU type, filled by MakeProduct.
/// </summary>
public class CPaymentAndroidProduct : CPaymentProduct
{
    public string Type;
}
