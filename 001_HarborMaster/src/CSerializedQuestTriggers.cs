/*
 * Holds a flat set of named float values for quest triggers and serializes them as one JSON object
 * keyed by name, with u reserved for a fixed id of 0. ToJSONDiff can compare against an earlier
 * copy and write only the changed values. FromDictionary and ToDictionary copy entries into and
 * out of plain dictionaries, overwriting same-named keys without removing the others.
 */
using SimpleJSON;
using System.Collections.Generic;
using RailWorld.VSL;
using RailWorld.VSL.Serialization;
using UnityEngine;

public class CSerializedQuestTriggers : IJsonParseable, IJsonSerializable {

    public Dictionary<string, float> m_Values = new Dictionary<string, float>();

    public int uniqueId
    {
        get { return 0; }
    }

    public bool destroyed
    {
        get { return false; }
    }

    public CSerializedQuestTriggers()
    {
    }

    public CSerializedQuestTriggers(JSONNode _node)
    {
        FromJSON(_node, true);
    }

    public void FromJSON(JSONNode _Node, bool _bComplete)
    {
        try
        {
            foreach (string _key in _Node.Keys)
            {
                if (_key == "u") continue; // reserved for uid

                // Values are read as floats and overwrite existing entries. Names absent from the
                // node keep their current values.
                if (_Node[_key] != null || _bComplete)
                {
                    m_Values[_key] = _Node[_key].AsFloat;
                }
            }
        }
        catch (JSONException _e)
        {
            throw new JSONException("Error parsing JSON CSerializedQuestTriggers: " + _e.Message + " JSON:" + _Node.ToString());
        }
    }

    public JSONNode ToJSON()
    {
        return ToJSONDiff(null);
    }

    public JSONNode ToJSONDiff(IJsonSerializable _Other)
    {
        JSONNode _Node = new JSONClass();

        _Node["u"].AsInt = uniqueId;

        CSerializedQuestTriggers _cst = _Other as CSerializedQuestTriggers;

        foreach (string _key in m_Values.Keys)
        {
            // Uses an approximate float comparison. With a previous set {a:1, b:2} and a current
            // set {a:1, b:3, c:4}, only b and c are written. Names removed since the previous set
            // produce no output.
            if (_cst == null || !_cst.m_Values.ContainsKey(_key) || !Mathf.Approximately(_cst.m_Values[_key], m_Values[_key] )) 
            {
                _Node[_key].AsFloat = m_Values[_key];
            }
        }
        return _Node;
    }

    public IJsonSerializable Clone()
    {
        return new CSerializedQuestTriggers(ToJSON());
    }

    internal void FromDictionary(Dictionary<string, float> _Values)
    {
        foreach( KeyValuePair<string, float> _kvp in _Values )
        {
            m_Values[_kvp.Key] = _kvp.Value;
        }
    }

    internal void ToDictionary(Dictionary<string, float> _Values)
    {
        foreach( KeyValuePair<string, float> _kvp in m_Values )
        {
            _Values[_kvp.Key] = _kvp.Value;
        }
    }
}
