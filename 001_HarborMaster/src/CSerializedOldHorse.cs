/*
 * Snapshot of a horse on top of CSerializedCore: name, outfit string, property flag string, four
 * attribute values and keyed user data. FromHorse fills it from a live CEntityHorse. JSON reads
 * are partial or complete, and writes are diffs against an earlier snapshot. The core uid is also
 * exposed through Dralavia.IUIDObject.
 */
using SimpleJSON;

public class CSerializedOldHorse : CSerializedCore, Dralavia.IUIDObject {
	public string m_Name = string.Empty;
	public string m_Outfitdata = string.Empty;
	public string m_Properties = string.Empty;
	/// <summary>
	/// FromHorse, FromJSON and ToJSONDiff all loop over this array's Length, which gives the keys
	/// V0 to V3.
	/// </summary>
	public float[] m_fPropValues = new float[4];
	public CSerializableUserData m_UserData = new CSerializableUserData();

	public bool m_bDirty = true;

	public CSerializedOldHorse() {
	}

	public CSerializedOldHorse(JSONNode _node) {
		FromJSON(_node, true);
	}

	public void FromHorse(CEntityHorse _horse) {
		m_Name = _horse.GetName();
		m_Outfitdata = _horse.GetOutfit().OutfitToString();
		m_Properties = _horse.GetProperty().GetPropertyFlagsAsString();
		for (int i = 0; i < m_fPropValues.Length; ++i) {
			m_fPropValues[i] = _horse.GetProperty().GetAttributeValue(i);
		}
	}

	public override void FromJSON(JSONNode _node, bool _bComplete) {
		try {
			base.FromJSON(_node, _bComplete);
			if (_node["N"] != null || _bComplete) {
				m_Name = _node.GetProp("N").Value;
			}
			if (_node["O"] != null || _bComplete) {
				m_Outfitdata = _node.GetProp("O").Value;
			}
			if (_node["P"] != null || _bComplete) {
				m_Properties = _node.GetProp("P").Value;
			}
			for (int i = 0; i < m_fPropValues.Length; ++i) {
				// Keys are "V" plus the index, for example V2 for m_fPropValues[2].
				if (_node["V" + i] != null || _bComplete) {
					m_fPropValues[i] = _node.GetProp("V" + i).AsFloat;
				}
			}
			// User data is read from key "U" whatever _bComplete is.
			m_UserData.FromJSON(_node, "U");
		} catch (JSONException e) {
			throw new JSONException("Error parsing JSON CSerializedOldHorse: " + e.Message + " JSON:" + _node.ToString());
		}
	}

	public override JSONNode ToJSONDiff(IJsonSerializable _other) {
		JSONNode data = base.ToJSONDiff(_other);
		if (!destroyed) {
			CSerializedOldHorse other = _other as CSerializedOldHorse;
			if (other == null || m_Name != other.m_Name) {
				data["N"] = m_Name;
			}
			if (other == null || m_Outfitdata != other.m_Outfitdata) {
				data["O"] = m_Outfitdata;
			}
			if (other == null || m_Properties != other.m_Properties) {
				data["P"] = m_Properties;
			}
			for (int i = 0; i < m_fPropValues.Length; ++i) {
				// Floats are compared exactly, so any change at all is written.
				if (other == null || m_fPropValues[i] != other.m_fPropValues[i]) {
					data["V" + i].AsFloat = m_fPropValues[i];
				}
			}
			m_UserData.ToJSONDiff(data, "U", other == null ? null : other.m_UserData);
		}
		return data;
	}

	public override IJsonSerializable Clone() {
		return new CSerializedOldHorse(ToJSON());
	}

	/// <summary>
	/// Explicit interface implementation that maps IUIDObject.uid onto the inherited uid member.
	/// </summary>
	int Dralavia.IUIDObject.uid {
		get { return uid; }
		set { uid = value; }
	}
}
