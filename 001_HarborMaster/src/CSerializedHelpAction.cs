/*
 * Records a help action: the helper, the helped entity and its owner, claim flags and a list of
 * resource items. Each default-constructed instance takes its UID from a static counter shared by
 * all instances. Instances built from JSON leave m_uid at -1, because that constructor does not
 * draw from the counter. Reading takes each key only when it is present.
 */
using System.Collections.Generic;

using SimpleJSON;

public class CSerializedHelpAction : IJsonParseable, IJsonSerializable {
	/// <summary>
	/// Starts at -1 so the first default-constructed instance gets UID 0.
	/// </summary>
	private static int s_nextFreeUID = -1;
	private int m_uid = -1;

	public bool claimed;
	public bool localClaimed;
	public string helperID = string.Empty;
	public int helpedEntityUID = -1;
	public string helpedEntityOwnerID = string.Empty;
	public List<CResourceItemData> resourceItemList = new List<CResourceItemData>();

	public int uniqueId {
		get { return m_uid; }
	}

	public bool destroyed {
		get { return false; }
	}

	public CSerializedHelpAction() {
		// Increments the counter and copies the new value into m_uid, so the second instance gets
		// 1.
		m_uid = s_nextFreeUID = s_nextFreeUID + 1;
	}

	public CSerializedHelpAction(JSONNode _node) {
		FromJSON(_node, true);
	}

	public void FromJSON(JSONNode _node, bool _bComplete) {
		try {
			if (_node["c"] != null) {
				claimed = _node.GetProp("c").AsBool;
			}
			if (_node["lc"] != null) {
				localClaimed = _node.GetProp("lc").AsBool;
			}
			if (_node["h"] != null) {
				helperID = _node.GetProp("h").Value;
			}
			if (_node["o"] != null) {
				helpedEntityOwnerID = _node.GetProp("o").Value;
			}
			if (_node["u"] != null) {
				helpedEntityUID = _node.GetProp("u").AsInt;
			}
			// Entries are appended to the existing list, so reading into an object that already
			// holds items adds to them instead of replacing them.
			if (_node["r"] != null) {
				JSONNode rewardNode = _node["r"];
				for (int i = 0; i < rewardNode.Count; ++i) {
					JSONNode entryNode = rewardNode[i];
					CResourceItemData entryItemData = new CResourceItemData(entryNode);
					resourceItemList.Add(entryItemData);
				}
			}
		} catch (JSONException e) {
			// Rethrown with the node's JSON text in the message.
			throw new JSONException("Error parsing JSON CSerializedHelpAction: " + e.Message + " JSON:" + _node.ToString());
		}
	}

	public JSONNode ToJSON() {
		return ToJSONDiff(null);
	}

	/// <summary>
	/// Always writes the full state and ignores _other; "c" and "h" are read but never written,
	/// as the server sets them.
	/// </summary>
	public JSONNode ToJSONDiff(IJsonSerializable _other) {
		JSONNode data = new JSONClass();
		data["lc"].AsBool = localClaimed;
		data["o"] = helpedEntityOwnerID;
		data["u"].AsInt = helpedEntityUID;
		// "r" is left out when the list is empty, which FromJSON then reads as nothing to add.
		if (resourceItemList.Count > 0) {
			data["r"] = new JSONArray();
			for (int i = 0; i < resourceItemList.Count; ++i) {
				data["r"].Add(resourceItemList[i].ToJSON());
			}
		}
		return data;
	}

	public IJsonSerializable Clone() {
		// claimed and helperID are copied by hand because ToJSON does not emit them. The copy also
		// ends up with m_uid -1.
		CSerializedHelpAction copy = new CSerializedHelpAction(ToJSON());
		copy.claimed = claimed;
		copy.helperID = helperID;
		return copy;
	}
}
