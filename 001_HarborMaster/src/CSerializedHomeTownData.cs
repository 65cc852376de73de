/*
 * Holds the home town's name and its unlocked zone IDs. uniqueId is fixed at 0 and the record
 * never reports destroyed. The diff writes the name only when it changed, but always writes the
 * full zone list.
 */
using SimpleJSON;

public class CSerializedHomeTownData : IJsonParseable, IJsonSerializable {
	public string townName = string.Empty;
	public int[] unlockedZoneIDs = new int[0];

	public int uniqueId {
		get { return 0; }
	}

	public bool destroyed {
		get { return false; }
	}

	public CSerializedHomeTownData() {
	}

	public CSerializedHomeTownData(JSONNode _node) {
		FromJSON(_node, true);
	}

	public void FromJSON(JSONNode _node, bool _bComplete) {
		try {
			// Absent keys keep their current values whatever _bComplete is.
			if (_node["na"] != null) {
				townName = _node["na"].Value;
			}
			if (_node["z"] != null) {
				JSONArray zonesIDs = _node.GetProp("z").AsArray;
				// The array is replaced, not merged, so an empty "z" clears all unlocked zones.
				unlockedZoneIDs = new int[zonesIDs.Count];
				for (int i = 0; i < zonesIDs.Count; ++i) {
					unlockedZoneIDs[i] = zonesIDs[i].AsInt;
				}
			}
		} catch (JSONException e) {
			throw new JSONException("Error parsing JSON CSerializedRailwayStationData: " + e.Message + " JSON:" + _node.ToString());
		}
	}

	public JSONNode ToJSON() {
		return ToJSONDiff(null);
	}

	public JSONNode ToJSONDiff(IJsonSerializable _other) {
		JSONNode data = new JSONClass();
		data["u"].AsInt = uniqueId;
		CSerializedHomeTownData other = _other as CSerializedHomeTownData;

		if (other == null || townName != other.townName) {
			data["na"] = townName;
		}

		JSONArray zonesIDs = new JSONArray();
		foreach (int zone in unlockedZoneIDs) {
			// In SimpleJSON, index -1 appends, so zones keep their order.
			zonesIDs[-1].AsInt = zone;
		}
		data["z"] = zonesIDs;
		return data;
	}

	public IJsonSerializable Clone() {
		return new CSerializedHomeTownData(ToJSON());
	}
}
