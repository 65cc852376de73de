/*
 * KPI event record made of an integer type and string-keyed user data. Each default-constructed
 * instance draws a UID from a static counter starting at 0.
 */
using System;
using System.Collections.Generic;

using SimpleJSON;

public class CSerializedKPI : IJsonParseable, IJsonSerializable {
	private static int s_nextFreeUID = -1;
	private int m_uid = -1;

	public int type = 0;
	public Dictionary<String, System.Object> userdata = new Dictionary<string, object>();

	public int uniqueId {
		get { return m_uid; }
	}

	public bool destroyed {
		get { return false; }
	}

	public CSerializedKPI() {
		m_uid = s_nextFreeUID = s_nextFreeUID + 1;
	}

	public CSerializedKPI(JSONNode _node) {
		FromJSON(_node, true);
	}

	public void FromJSON(JSONNode _node, bool _bComplete) {
		type = (int)_node["t"].AsInt;
		// Values are stored as strings, so numbers put into userdata come back as strings after a
		// round trip. Existing keys not found in "d" are kept.
		foreach (string key in _node["d"].Keys) {
			userdata[key] = _node["d"][key].Value;
		}
	}

	public JSONNode ToJSON() {
		return ToJSONDiff(null);
	}

	public JSONNode ToJSONDiff(IJsonSerializable _other) {
		JSONNode data = new JSONClass();
		data["t"].AsInt = type;
		JSONNode node = new JSONClass();

		foreach (KeyValuePair<String, System.Object> entry in userdata) {
			// Each value is written as its ToString text.
			node[entry.Key] = entry.Value.ToString();
		}
		data["d"] = node;
		return data;
	}

	public IJsonSerializable Clone() {
		return new CSerializedKPI(ToJSON());
	}
}
