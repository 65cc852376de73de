// Stands in for Prime31's AmazonItem: a product as the Amazon IAP stand-in lists it.
public class AmazonItem
{
	public string description;
	public string type;
	public string price;
	public string sku;
	public string smallIconUrl;
	public string title;
}
