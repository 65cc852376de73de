/*
 * Adds a grid position and a flipped flag to CSerializedEntity's JSON, read partially or fully and
 * written as a diff against an earlier snapshot.
 */
using SimpleJSON;

public class CSerializedGridEntity : CSerializedEntity {
	public bool flipped;
	public SGridPos gridPos = SGridPos.Invalid;

	public CSerializedGridEntity() {
	}

	public CSerializedGridEntity(JSONNode _node) {
		FromJSON(_node, true);
	}

	public override IJsonSerializable Clone() {
		return new CSerializedGridEntity(ToJSON());
	}

	public override void FromJSON(JSONNode _node, bool _bComplete) {
		base.FromJSON(_node, _bComplete);
		// Initialize to old grid
		int newX = gridPos.x;
		int newY = gridPos.y;
        
		if (_node["x"] != null || _bComplete) {
			newX = (int)_node.GetProp("x").AsInt;
		}
		if (_node["y"] != null || _bComplete) {
			newY = (int)_node.GetProp("y").AsInt;
		}
		gridPos = new SGridPos(newX, newY);

		if (_node["f"] != null || _bComplete) {
			flipped = _node.GetProp("f").AsBool;
		}
    }

    public override JSONNode ToJSONDiff(IJsonSerializable _other) {
		JSONNode data = base.ToJSONDiff(_other);
		// A destroyed entity writes only what the base produces; a null or non-grid _other writes
		// all three keys.
		if (!destroyed) {
			CSerializedGridEntity other = _other as CSerializedGridEntity;
			if (other == null || gridPos.x != other.gridPos.x) {
				data["x"].AsInt = gridPos.x;
			}
			if (other == null || gridPos.y != other.gridPos.y) {
				data["y"].AsInt = gridPos.y;
			}
			if (other == null || flipped != other.flipped) {
				data["f"].AsBool = flipped;
			}
		}
		return data;
	}
}
