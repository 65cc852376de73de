/*
 * Records a street by its unique id u and its tile id t, where a tile id of -1 marks the street as
 * destroyed. Both fields are always written in full, since ToJSONDiff ignores its argument.
 */
using SimpleJSON;

public class CSerializedStreet : IJsonParseable, IJsonSerializable {
	public int m_iUniqueId = -1;
  public int m_iTileId = -1;

  public int uniqueId { get { return m_iUniqueId; }}
  public bool destroyed { get {return m_iTileId == -1;} }

  public CSerializedStreet() 
  {
  }

  public CSerializedStreet(JSONNode _node) 
  {
    FromJSON(_node, true);
  }

  public void FromJSON(JSONNode _node, bool _bComplete) 
  {
    try {
      // On a partial parse, absent keys leave the current values untouched.
      if(_node["u"] != null || _bComplete) m_iUniqueId=_node.GetProp("u").AsInt;
      if(_node["t"] != null || _bComplete) m_iTileId = _node.GetProp("t").AsInt;
    } catch(JSONException e) {
      throw new JSONException("Error parsing JSON StreetData: "+e.Message+" JSON:"+_node.ToString());
    }
  }

  public JSONNode ToJSON() 
  {
    return ToJSONDiff(null);
  }

  public JSONNode ToJSONDiff(IJsonSerializable _other) 
  {
    JSONNode _data = new JSONClass();
    _data["u"].AsInt=uniqueId;
    _data["t"].AsInt=m_iTileId;
    return _data;
  }

  public IJsonSerializable Clone() {
    return new CSerializedStreet(ToJSON());
  }
}
