// Stands in for Prime31's AmazonReceipt: a purchase receipt as the Amazon IAP stand-in reports it.
public class AmazonReceipt
{
	public string type;
	public string token;
	public string sku;
	public string subscriptionStartDate;
	public string subscriptionEndDate;
}
