/*
 * Links a character, a horse and a building by their uids under one wish-link id, where -1 means
 * unset. The destroyed state is stored as the integer d, with 1 meaning destroyed. A destroyed
 * link carries only u and d: FromJSON does not read the three link ids and ToJSONDiff does not
 * write them.
 */
using SimpleJSON;
using UnityEngine;

public class CSerializedWishLink : IJsonParseable, IJsonSerializable {
	public int uid=-1;
	public int idestroyed=0;
	public int charuid=-1;
	public int horseuid=-1;
	public int buildinguid=-1;

	public int uniqueId { get { return uid;}}
	public bool destroyed { 
		get {return idestroyed == 1;} 
		set { idestroyed = value ? 1 : 0;} 
	}

	public CSerializedWishLink() {}

    public CSerializedWishLink(JSONNode _node) {
		FromJSON(_node, true);
    }

	public void FromJSON(JSONNode _node, bool _bComplete) {
		try {
			uid=_node.GetProp("u").AsInt;
			idestroyed=_node.GetProp("d").AsInt;
			if (idestroyed != 1) {
				if(_node["c"] != null || _bComplete) charuid=_node.GetProp("c").AsInt;
				if(_node["h"] != null || _bComplete) horseuid=_node.GetProp("h").AsInt;
				if(_node["b"] != null || _bComplete) buildinguid=_node.GetProp("b").AsInt;
			}
		}catch(JSONException e) {
			throw new JSONException("Error parsing JSON ProducerData: "+e.Message+" JSON:"+_node.ToString());
		}
    }
	
	public JSONNode ToJSON() {
		return ToJSONDiff(null);
    }
	
	public JSONNode ToJSONDiff(IJsonSerializable _other) {
		JSONClass _data=new JSONClass();
        CSerializedWishLink _cg = _other as CSerializedWishLink;

        _data["u"].AsInt = uid;
		_data["d"].AsInt=idestroyed;
		if(idestroyed != 1) {
			// Compared against a copy with the same character and horse but building 7, a link to
			// building 5 writes only b alongside u and d, which are always written.
			if(_cg == null || charuid != _cg.charuid) _data["c"].AsInt=charuid;
			if(_cg == null || horseuid != _cg.horseuid) _data["h"].AsInt=horseuid;
			if(_cg == null || buildinguid != _cg.buildinguid) _data["b"].AsInt=buildinguid;
		}
		return _data;
	}

	public IJsonSerializable Clone() {
      return new CSerializedWishLink(ToJSON());
    }
}
