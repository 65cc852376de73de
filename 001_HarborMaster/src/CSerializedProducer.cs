/*
 * Holds a producer's state: owner, type, state, timing, dataset and amount, plus keyed user data
 * that backs userdata1 and userdata2. uid is read on every load and written in every diff. A state
 * of NONE read from JSON marks the record destroyed. A destroyed record writes only "u" and
 * "s":-1, and other fields go out only when they differ from _other.
 */
using SimpleJSON;

public class CSerializedProducer : IJsonParseable, IJsonSerializable {
	private bool m_bDestroyed = false;

	public CRProducerBase.EState state = CRProducerBase.EState.NONE;
	public int uid = -1;
	public int ownerUid = -1;
	public int typeId = -1;
	public int beginTime = -1;
	public int duration = -1;

	public int dataset = -1;
	public int amount = -1;

	private CSerializableUserData m_UserData = new CSerializableUserData();
	public CSerializableUserData UserData {
		get { return m_UserData; }
	}
	/// <summary>
	/// Stored in the user-data map under u1 (and u2 below), so these values travel inside the "U"
	/// key rather than as fields of their own.
	/// </summary>
	public float userdata1 {
		get { return m_UserData.GetUserDataFloat("u1"); }
		set { m_UserData.SetUserData("u1", value); }
	}
	public float userdata2 {
		get { return m_UserData.GetUserDataFloat("u2"); }
		set { m_UserData.SetUserData("u2", value); }
	}

	public int uniqueId {
		get { return uid; }
	}

	public bool destroyed {
		get { return m_bDestroyed; }
		set { m_bDestroyed = value; }
	}

	public CSerializedProducer() {
	}

	public CSerializedProducer(JSONNode _node) {
		FromJSON(_node, true);
	}

	public void FromJSON(JSONNode _node, bool _bComplete) {
		try {
			// "u" is read on every load, partial or complete, because uniqueId comes from it.
			uid = _node.GetProp("u").AsInt;
			if (_node["o"] != null || _bComplete) {
				ownerUid = _node.GetProp("o").AsInt;
			}
			if (_node["s"] != null || _bComplete) {
				state = (CRProducerBase.EState)_node.GetProp("s").AsInt;
				// This only ever sets destroyed; a later state other than NONE does not clear it.
				if (state == CRProducerBase.EState.NONE) {
					destroyed = true;
				}
			}
			if (_node["t"] != null || _bComplete) {
				typeId = _node.GetProp("t").AsInt;
			}
			if (_node["b"] != null || _bComplete) {
				beginTime = _node.GetProp("b").AsInt;
			}
			if (_node["d"] != null || _bComplete) {
				duration = _node.GetProp("d").AsInt;
			}
			if (_node["a"] != null || _bComplete) {
				amount = _node.GetProp("a").AsInt;
			}
			if (_node["i"] != null || _bComplete) {
				dataset = _node.GetProp("i").AsInt;
			}
			m_UserData.FromJSON(_node, "U");
		} catch (JSONException e) {
			throw new JSONException("Error parsing JSON ProducerData: " + e.Message + " JSON:" + _node.ToString());
		}
	}

	public JSONNode ToJSON() {
		return ToJSONDiff(null);
	}

	public JSONNode ToJSONDiff(IJsonSerializable _other) {
		JSONNode data = new JSONClass();
		CSerializedProducer other = _other as CSerializedProducer;
		data["u"].AsInt = uid;
		if (destroyed) {
			data["s"].AsInt = -1;	// signals deletion, do not try to serialize the rest of it
		} else {
			if (other == null || typeId != other.typeId) {
				data["t"].AsInt = typeId;
			}
			if (other == null || state != other.state) {
				data["s"].AsInt = (int)state;
			}
			if (other == null || ownerUid != other.ownerUid) {
				data["o"].AsInt = ownerUid;
			}
			if (other == null || beginTime != other.beginTime) {
				data["b"].AsInt = beginTime;
			}
			if (other == null || duration != other.duration) {
				data["d"].AsInt = duration;
			}
			if (other == null || amount != other.amount) {
				data["a"].AsInt = amount;
			}
			if (other == null || dataset != other.dataset) {
				data["i"].AsInt = dataset;
			}
			// The user-data diff is skipped for destroyed records, since this branch runs only
			// when destroyed is false.
			m_UserData.ToJSONDiff(data, "U", other == null ? null : other.m_UserData);
		}

		return data;
	}

	public IJsonSerializable Clone() {
		return new CSerializedProducer(ToJSON());
	}
}
