/*
 * Inventory slot stored as an item id and a count. The item id doubles as uniqueId, and a zero
 * count marks the entry destroyed.
 */
using SimpleJSON;

public class CSerializedInventoryEntry : IJsonParseable, IJsonSerializable {
	public int itemId = 0;
	public int count = 0;

	public int uniqueId {
		get { return itemId; }
	}

	public bool destroyed {
		get { return (count == 0); }
	}

	public CSerializedInventoryEntry() {
	}

	public CSerializedInventoryEntry(JSONNode _node) {
		FromJSON(_node, true);
	}

	public void FromJSON(JSONNode _node, bool _bComplete) {
		try {
			// Both keys are read unconditionally, so partial and complete reads behave the same.
			itemId = (int)_node.GetProp("i").AsInt;
			count = (int)_node.GetProp("c").AsInt;
		} catch (JSONException e) {
			throw new JSONException("Error parsing JSON InventoryEntry: " + e.Message + " JSON:" + _node.ToString());
		}
	}

	public JSONNode ToJSON() {
		return ToJSONDiff(null);
	}

	public JSONNode ToJSONDiff(IJsonSerializable _other) {
		// Always writes both fields and ignores _other; a zero count goes out as "c":0, which
		// reads back as destroyed.
		JSONNode data = new JSONClass();
		data["i"].AsInt = itemId;
		data["c"].AsInt = count;
		return data;
	}

	public IJsonSerializable Clone() {
		return new CSerializedInventoryEntry(ToJSON());
	}
}
