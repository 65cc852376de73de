/*
 * Holds one quest's saved state and converts it to and from compact JSON with single-letter keys:
 * u for the id, d for done, p for persistent, v for the version, s for the new flag and n for
 * child nodes keyed by integer strings. FromJSON keeps the parsed root so that GetNodes can return
 * the raw n object later. The same children are also parsed into CSerializedJsonVSLNode objects.
 * ToJSON and ToJSONDiff write from those parsed children, not from the stored root, and Clone
 * round-trips through ToJSON.
 */
using SimpleJSON;
using System.Collections.Generic;
using RailWorld.VSL;
using RailWorld.VSL.Serialization;

public class CSerializedQuest : IJsonParseable, IJsonSerializable, RailWorld.VSL.Serialization.ISerializedVSLContainer {

  public int uid;
  public int versionNumber;
  public bool isDone;
  public bool isPersistent;
  public bool isNew;

  private JSONNode m_RootNode;
  /// <summary>
  /// Keyed by the integer form of each n key. It is replaced wholesale when a non-empty n is parsed
  /// and otherwise left as it was.
  /// </summary>
  private Dictionary<int, CSerializedJsonVSLNode> m_SerializedNodes = new Dictionary<int, CSerializedJsonVSLNode>();

  public int uniqueId{
    get{ return uid; }
  }

  public bool destroyed{
    get{ return false; }
  }

  public CSerializedQuest()
  {
  }

  public CSerializedQuest(JSONNode _node)
  {
    FromJSON(_node, true);
  }

  public JSONNode GetNodes()
  {
      // Returns the raw n object from the last parsed node, not the contents of m_SerializedNodes,
      // so nodes added later through AddSerializedNode do not show up here.
      if (m_RootNode != null) { return m_RootNode["n"]; }
      return null;
  }

  public void FromJSON(JSONNode _node, bool _bComplete){
    try{
      m_RootNode=_node;
      uid = _node.GetProp("u").AsInt;
      if(_node["d"] != null) isDone = _node["d"].AsBool;
      if (_node["p"] != null) isPersistent = _node["p"].AsBool;
      if (_node["v"] != null) versionNumber = _node["v"].AsInt;
      // A missing s key means the quest counts as new.
      if (_node["s"] != null) isNew = _node["s"].AsBool;
      else isNew=true;
      if(_node["n"] != null && _node["n"].Count>0){
        m_SerializedNodes = new Dictionary<int, CSerializedJsonVSLNode>();
        foreach (string key in _node["n"].Keys){
          int _intKey=-1;
          int.TryParse(key, out _intKey);
          if(_intKey == -1)
              throw new JSONException("Quest node key must be an integer: "+key);
          m_SerializedNodes[_intKey]= new CSerializedJsonVSLNode();
          m_SerializedNodes[_intKey].FromJSON(_node["n"][key]);
        }
      }
    }catch(JSONException e){
      // Wraps the message with the full node text so the failing quest can be identified. Other
      // exception types pass through unchanged.
      throw new JSONException("Error parsing JSON QuestData: "+e.Message+" JSON:"+_node.ToString());
    }
  }

  public JSONNode ToJSON(){
    return ToJSONDiff(null);
  }
  
  /// <summary>
  /// The argument is not consulted, so the result is always a complete snapshot.
  /// </summary>
  public JSONNode ToJSONDiff(IJsonSerializable _other){
    JSONClass _result=new JSONClass();
    _result["u"].AsInt=uid;
    _result["d"].AsBool=isDone;
    _result["v"].AsInt=versionNumber;
    _result["s"].AsBool=isNew;
    // p is written only when true. On reading, a missing p leaves isPersistent unchanged.
    if (isPersistent)
    {
        _result["p"].AsBool = isPersistent;
    }

    // A done, non-persistent quest drops its children. A done, persistent quest keeps only its
    // persistent children: with children 1 (persistent) and 2 (not), only key 1 is written.
    if (!isDone || isPersistent){
      JSONClass _compNodes = new JSONClass();
      foreach(KeyValuePair<int, CSerializedJsonVSLNode> _id in m_SerializedNodes){
        if(_id.Value != null && (!isDone || _id.Value.isPersistent )) _compNodes[_id.Key.ToString()]=_id.Value.ToJSON();
      }
      _result["n"]=_compNodes;
    }
    return _result;
  }

  public void AddSerializedNode(int id, CSerializedJsonVSLNode serialized){
    if(!m_SerializedNodes.ContainsKey(id)){
      m_SerializedNodes.Add(id, serialized);
    }else{
      CDralaviaDebug.LogError(string.Concat(new object[]{"Serialized Quest '", uid, "' already contains a serialization for id ", id}));                       
    }
  }

  public IJsonSerializable Clone(){
    return new CSerializedQuest(ToJSON());
  }
}
