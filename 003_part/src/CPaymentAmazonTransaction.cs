/// <summary>
/// Transaction carrying the receipt's type, token and subscription start/end dates.
/// </summary>
public class CPaymentAmazonTransaction : CPaymentTransaction
{
    public string type;
    public string token;
    public string subscriptionStartDate;
    public string subscriptionEndDate;
}
