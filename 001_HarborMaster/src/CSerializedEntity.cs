using UnityEngine;
using System;
using SimpleJSON;

/// <summary>
/// Serialize class for entity
/// </summary>
public class CSerializedEntity : CSerializedCore
{
    /// <summary>
    /// Entity level
    /// </summary>
    public int iLevel;
    /// <summary>
    /// Current Exp.
    /// </summary>
    public int iXP;
    /// <summary>
    /// Minimum level
    /// </summary>
    public int iMinLevel = -1;
    /// <summary>
    /// UID of master or slave
    /// </summary>
    public int linkedToUid = -1;

    /// <summary>
    /// UserSlotContainer
    /// </summary>
    public CSerializableUserData m_SlotData = new CSerializableUserData();

    /// <summary>
    /// Constructor
    /// </summary>
    public CSerializedEntity()
    {
    }

    /// <summary>
    /// Constructor with JSON parsing
    /// </summary>
    /// <param name="_node">Parsing Node</param>
    public CSerializedEntity(JSONNode _node)
    {
        FromJSON(_node, true);
    }
    /// <summary>
    /// New copy of this
    /// </summary>
    /// <returns>Clone this object</returns>
    public override IJsonSerializable Clone()
    {
        return new CSerializedEntity(ToJSON());
    }

    /// <summary>
    /// Deserialziation from JSON
    /// </summary>
    /// <param name="_node">Parsing Node</param>
    /// <param name="_bComplete"></param>
    public override void FromJSON(JSONNode _node, bool _bComplete)
    {
        base.FromJSON(_node, _bComplete);

        // Only the level is reset on complete data; the other fields keep their values when their
        // keys are absent.
        if ((_node["lvl"] != null) || _bComplete)
        {
            iLevel = _node.GetProp("lvl").AsInt;
        }
        if (_node["mlvl"] != null)
        {
            iMinLevel = _node.GetProp("mlvl").AsInt;
        }
        if (_node["xp"] != null)
        {
            iXP = _node.GetProp("xp").AsInt;
        }
        if (_node["lnk"] != null)
        {
            linkedToUid = _node.GetProp("lnk").AsInt;
        }

        // Keys prefixed "S" hold slot data, alongside "lvl", "mlvl", "xp" and "lnk".
        m_SlotData.FromJSON(_node, "S");
    }

    /// <summary>
    /// Serialization to JSON
    /// </summary>
    /// <param name="_other">Serializable Entity</param>
    /// <returns>Node</returns>
    public override JSONNode ToJSONDiff(IJsonSerializable _other)
    {
        JSONNode node = base.ToJSONDiff(_other);
        if (!destroyed)
        {
            // A non-grid _other is treated like null, so every field is written.
            CSerializedGridEntity other = _other as CSerializedGridEntity;

            if (other == null || linkedToUid != other.linkedToUid)
            {
                node["lnk"].AsInt = linkedToUid;
            }
            if (other == null || iLevel != other.iLevel)
            {
                node["lvl"].AsInt = iLevel;
            }
            if (other == null || iMinLevel != other.iMinLevel)
            {
                node["mlvl"].AsInt = iMinLevel;
            }
            if (other == null || iXP != other.iXP)
            {
                node["xp"].AsInt = iXP;
            }

            m_SlotData.ToJSONDiff(node, "S", other == null ? null : other.m_SlotData);
        }
        return node;
    }
}
