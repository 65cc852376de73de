/*
 * Extends the grid-entity record with a building stage, an extra-building flag and user data
 * stored under U, reading and writing them after the base fields. ToJSONDiff writes the stage and
 * flag only when they differ from the compared copy, and writes none of the three for a destroyed
 * entity.
 */
using SimpleJSON;

public class CSerializedStationary : CSerializedGridEntity {

    /// <summary>
    /// Stays -1 until it is read from s.
    /// </summary>
    public int stage=-1;
    public bool IsExtraBuilding;
    public CSerializableUserData m_UserData = new CSerializableUserData();

    public CSerializedStationary() 
    {
    }

    public CSerializedStationary(JSONNode _node) 
    {
        FromJSON(_node, true);
    }

    public override void FromJSON(JSONNode _node, bool _bComplete){
        base.FromJSON(_node, _bComplete);
        if(_node["s"] != null || _bComplete) stage = _node.GetProp("s").AsInt;
        if (_node["xtr"] != null) IsExtraBuilding = _node.GetProp("xtr").AsBool;

        m_UserData.FromJSON(_node, "U");
    }

    public override JSONNode ToJSONDiff(IJsonSerializable _other){
        JSONNode _n = base.ToJSONDiff(_other);
        if(!destroyed){
            CSerializedStationary _cgs = _other as CSerializedStationary;
            if(_cgs == null || IsExtraBuilding != _cgs.IsExtraBuilding) _n["xtr"].AsBool = IsExtraBuilding;
            if(_cgs == null || stage != _cgs.stage) _n["s"].AsInt=stage;

            m_UserData.ToJSONDiff(_n, "U", _cgs == null ? null : _cgs.m_UserData);
        }
        return _n;
    }

    public override IJsonSerializable Clone(){
        return new CSerializedStationary(ToJSON());
    }
}
