/*
 * Holds a user-info request's credentials and client data and serializes them to short-keyed JSON.
 */
namespace HarborMaster
{
	using SimpleJSON;

	public class CRequestUserInfoParams
	{
		public string oauthToken   = string.Empty;
		public string oauthSecret  = string.Empty;
		public string deviceId     = string.Empty;
		public int    platformId   = CRGlobals.GetPlatformId();
		public int    clientVersion = 1;

		/// <summary>
		/// True only when deviceId is set and both token and secret are null or empty.
		/// </summary>
		public bool IsAnonymousRequest()
		{
			return (!string.IsNullOrEmpty(deviceId) && string.IsNullOrEmpty(oauthToken) && string.IsNullOrEmpty(oauthSecret));
		}

		public JSONNode Serialize()
		{
			var ret = new JSONClass();
			
			ret["p"].AsInt = platformId;
			ret["v"].AsInt = clientVersion;
			
			// Empty values are left out, while p and v are always written.
			if (!string.IsNullOrEmpty(oauthToken)) ret["t"] = oauthToken;
			if (!string.IsNullOrEmpty(oauthSecret)) ret["s"] = oauthSecret;
			if (!string.IsNullOrEmpty(deviceId)) ret["udid"]   = deviceId;
			
			return ret;
		}
	}
}
