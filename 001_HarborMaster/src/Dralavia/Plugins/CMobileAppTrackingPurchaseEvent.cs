/*
 * Plain data for a purchase: a revenue value plus three strings that start empty.
 */
namespace Dralavia.Plugins
{
	public class CMobileAppTrackingPurchaseEvent
	{
		public double revenue;
		public string packageId = string.Empty;
		public string currencySymbol = string.Empty;
		public string receipt = string.Empty;
	}
}
