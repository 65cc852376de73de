/*
 * Plain holder for sign-in results: timing intervals, server time, last-activity timestamps, daily
 * login bonus state, email verification info, game entities and the visits summary.
 */
namespace HarborMaster
{
public class CSignInData
{
	public int keepAliveInterval;
	public int syncInterval;
	public int serverTime;

	/// <summary>
	/// The -1 defaults mark values not yet filled from a sign-in response.
	/// </summary>
	public int timeLastRequest            = -1;
	public int timeLastLogin              = -1;
	public int timeLastUpdate             = -1;
	public int timeLastDailyLoginBonusClaimed = -1;
	public int dailyLoginBonusLevel       = -1;

	// gets information that email verification is needed:
	public string emailVerificationUrl               = null;
	public bool emailVerificationBonusAvailable = false;

	// gameservice player 
	public CSerializedEntityListContainer game = new CSerializedEntityListContainer();
	public CSerializedVisitsSummaryData visitsData = new CSerializedVisitsSummaryData();
}
}
