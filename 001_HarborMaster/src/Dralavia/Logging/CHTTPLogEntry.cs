/*
 * Holds one log record as a JSON object of string pairs, plus a random Guid and a timestamp, and
 * serializes it as _id, t and d.
 */
using HarborMaster;
using SimpleJSON;
using System;
namespace Dralavia.Logging
{
	public class CHTTPLogEntry
	{
		public int timestamp;
		public string logDataHash;
		public Guid guid = Guid.NewGuid();
		public JSONNode logData = new JSONClass();
		public void AddLogData(string _key, string _value)
		{
			this.logData[_key] = ((_value == null) ? "null" : _value);
		}
		/// <summary>
		/// CHTTPLogManager compares this MD5 of the JSON text to drop entries whose data matches
		/// one already queued.
		/// </summary>
		public void CalculateHash()
		{
			this.logDataHash = CMiscUtils.MD5(this.logData.ToString());
		}
		public JSONNode Serialize()
		{
			JSONNode result = new JSONClass();
			result["_id"] = this.guid.ToString();
			result["t"].AsInt = this.timestamp;
			result["d"] = this.logData;
			return result;
		}
	}
}
