/*
 * Player currency and progression counters serialized under short keys. uniqueId is 0 and the
 * record never reports destroyed. The diff always carries "u", then each counter that differs from
 * _other, or every counter when _other is null or not a player record.
 */
using SimpleJSON;

public class CSerializedPlayer : IJsonParseable, IJsonSerializable {
	public int m_Vc = 0;
	public int m_Rc = 0;
	public int m_Xp = 0;
	public int m_Fp = 0;
	public int m_Level = 0;
	public int m_FriendLevel = 0;

	public int uniqueId {
		get { return 0; }
	}

	public bool destroyed {
		get { return false; }
	}

	public CSerializedPlayer() {
	}

	public CSerializedPlayer(JSONNode _node) {
		FromJSON(_node, true);
	}

	public void FromJSON(JSONNode _node, bool _bComplete) {
		try {
			// A complete load reads vc, rc and xp even when they are absent.
			if (_node["vc"] != null || _bComplete) {
				m_Vc = _node.GetProp("vc").AsInt;
			}

			if (_node["rc"] != null || _bComplete) {
				m_Rc = _node.GetProp("rc").AsInt;
			}

			if (_node["xp"] != null || _bComplete) {
				m_Xp = _node.GetProp("xp").AsInt;
			}

			// fp is read only when present, so a complete load without fp keeps the previous
			// value.
			if (_node["fp"] != null) {
				m_Fp = _node.GetProp("fp").AsInt;
			}

		} catch (JSONException e) {
			throw new JSONException("Error parsing JSON PlayerData: " + e.Message + " JSON:" + _node.ToString());
		}
	}

	public JSONNode ToJSON() {
		return ToJSONDiff(null);
	}

	public JSONNode ToJSONDiff(IJsonSerializable _other) {
		JSONNode data = new JSONClass();
		// "u" is written even when nothing changed, so a diff with no changes is {"u":0}.
		data["u"].AsInt = uniqueId;
		CSerializedPlayer other = _other as CSerializedPlayer;

		if (other == null || m_Vc != other.m_Vc) {
			data["vc"].AsInt = m_Vc;
		}
		if (other == null || m_Rc != other.m_Rc) {
			data["rc"].AsInt = m_Rc;
		}
		if (other == null || m_Xp != other.m_Xp) {
			data["xp"].AsInt = m_Xp;
		}
		// fp is compared and written like the other counters.
		if (other == null || m_Fp != other.m_Fp) {
			data["fp"].AsInt = m_Fp;
		}
		if (other == null || m_Level != other.m_Level) {
			data["l"].AsInt = m_Level;
		}
		if (other == null || m_FriendLevel != other.m_FriendLevel) {
			data["fl"].AsInt = m_FriendLevel;
		}

		return data;
	}

	public IJsonSerializable Clone() {
		return new CSerializedPlayer(ToJSON());
	}
}
