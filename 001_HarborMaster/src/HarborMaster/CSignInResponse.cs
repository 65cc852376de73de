/*
 * Async response named SignInResponse that fills a CSignInData from the sign-in JSON, either at
 * construction or through a later FromJson call.
 */
namespace HarborMaster
{
using SimpleJSON;

public class CSignInResponse : CAsyncResponse
{
	public const string NAME = "SignInResponse";

	public CSignInData data = new CSignInData();

	public
	CSignInResponse()
		: base(NAME)
	{
	}

	public
	CSignInResponse(JSONNode _node)
		: base(NAME)
	{
		FromJson(_node);
	}

	/// <summary>
	///  extracts the received data
	/// </summary>
	/// <param name="_node">the message data received</param>
	public void FromJson(JSONNode _node)
	{
		// These keys are read through GetProp with no presence check, unlike the optional keys
		// below.
		data.keepAliveInterval = _node.GetProp("keep_alive").AsInt;
		data.syncInterval = _node.GetProp("sync").AsInt;
		data.serverTime = _node.GetProp("now").AsInt;
		data.timeLastUpdate = _node.GetProp("last_upd").AsInt;
		data.timeLastRequest = _node.GetProp("last_req").AsInt;
		data.timeLastLogin = _node.GetProp("last_login").AsInt;

		data.timeLastDailyLoginBonusClaimed = _node.GetProp("dlb_last_claim").AsInt;
		data.dailyLoginBonusLevel = _node.GetProp("dlb_level").AsInt;

		// The game container parses the same root node, not a sub-object.
		data.game.FromJSON(_node);

		if (_node["visits"] != null)
		{
			data.visitsData.FromJSON(_node["visits"]);
		}

		if(_node["evb_url"] != null)
		{
			data.emailVerificationUrl = _node["evb_url"].Value;
		}
		// Only presence matters here: any evb_avail value, even false, sets the flag true.
		if(_node["evb_avail"] != null)
		{
			data.emailVerificationBonusAvailable = true;
		}
	}
}
}
