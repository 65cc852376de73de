// Stands in for Prime31's GoogleSkuInfo: a product as the Google Play billing stand-in lists it.
public class GoogleSkuInfo
{
	public string title;
	public string price;
	public string type;
	public string description;
	public string productId;
	public string priceCurrencyCode;
}
