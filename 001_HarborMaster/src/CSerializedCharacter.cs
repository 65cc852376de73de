using UnityEngine;
using System;
using SimpleJSON;

/// <summary>
/// Serialize class for character entity
/// </summary>
public class CSerializedCharacter : CSerializedGridEntity
{

    /// <summary>
    /// Enable waypoints switch
    /// </summary>
    public bool bWayEnabled;
    /// <summary>
    /// Delay time for way points
    /// </summary>
    public float fWayDelayTime = -1.0f;
    /// <summary>
    /// Character level
    /// </summary>
    public int iLevel;
    /// <summary>
    /// UID of master or slave
    /// </summary>
    public int linkedToUid = -1;
    /// <summary>
    /// Userdata
    /// </summary>
    public CSerializableUserData m_UserData = new CSerializableUserData();

    /// <summary>
    /// Constructor
    /// </summary>
    public CSerializedCharacter()
    {
    }

    /// <summary>
    /// Constructor with JSON parsing
    /// </summary>
    /// <param name="_node">Parsing Node</param>
    public CSerializedCharacter(JSONNode _node)
    {
        FromJSON(_node, true);
    }

    /// <summary>
    /// Deserialization from JSON
    /// </summary>
    /// <param name="_node">Parsing Node</param>
    /// <param name="_bComplete"></param>
    public override void FromJSON(JSONNode _node, bool _bComplete)
    {
        try
        {
            base.FromJSON(_node, _bComplete);

            // Each field is read only when present, so a diff node keeps the current values for
            // missing keys.
            if (_node["w"] != null)
            {
                bWayEnabled = _node.GetProp("w").AsBool;
            }
            if (_node["t"] != null)
            {
                fWayDelayTime = _node.GetProp("t").AsFloat;
            }
            if (_node["lv"] != null)
            {
                iLevel = _node.GetProp("lv").AsInt;
            }

            if (_node["l"] != null)
            {
                linkedToUid = _node.GetProp("l").AsInt;
            }

            // Keys prefixed "U" hold user data. The short keys "w", "t", "lv" and "l" must not
            // start with "U".
            m_UserData.FromJSON(_node, "U");
        }
        catch (JSONException e)
        {
            // The exception is rethrown with the offending JSON attached.
            throw new JSONException("Error parsing JSON CharacteryData: " + e.Message + " JSON:" + _node.ToString());
        }
    }

    /// <summary>
    /// Serialization to JSON
    /// </summary>
    /// <param name="_other">Serializable Entity</param>
    /// <returns>Node</returns>
    public override JSONNode ToJSONDiff(IJsonSerializable _other)
    {
        JSONNode node = base.ToJSONDiff(_other);

        /// <summary>
        /// Serialize
        /// </summary>
        if (!destroyed)
        {
            CSerializedCharacter other = _other as CSerializedCharacter;

            if (other == null || bWayEnabled != other.bWayEnabled)
            {
                node["w"].AsBool = bWayEnabled;
            }

            // Floats are compared exactly, so any bit change is written.
            if (other == null || fWayDelayTime != other.fWayDelayTime)
            {
                node["t"].AsFloat = fWayDelayTime;
            }

            if (other == null || iLevel != other.iLevel)
            {
                node["lv"].AsInt = iLevel;
            }

            if (other == null || linkedToUid != other.linkedToUid)
            {
                node["l"].AsInt = linkedToUid;
            }

            m_UserData.ToJSONDiff(node, "U", other == null ? null : other.m_UserData);
        }

        return node;
    }

    /// <summary>
    /// Returns a new serialized object of this by parsing JSON Nodes
    /// </summary>
    /// <returns>New Object</returns>
    public override IJsonSerializable Clone()
    {
        // The clone is a deep copy, made by round-tripping through full JSON.
        return new CSerializedCharacter(ToJSON());
    }
}
