using HarborMaster;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Serialize class for entity delivery
/// </summary>
public class CSerializedDelivery : IJsonParseable, IJsonSerializable
{

    /// <summary>
    /// User ID
    /// </summary>
    public int userId = 0;
    /// <summary>
    /// Boat Mongo ID
    /// </summary>
    public string mongoId;

    /// <summary>
    /// Content of boat
    /// </summary>
    private CSerializedGarageEntity m_content = null;

    /// <summary>
    /// Ignore switch
    /// </summary>
    public bool discard;

    /// <summary>
    /// Delivery UID generator
    /// </summary>
    private static int s_nextFreeUID = -1;

    /// <summary>
    /// Delivery UID
    /// </summary>
    private int m_uid = -1;

    /// <summary>
    /// Constructor
    /// </summary>
    public CSerializedDelivery()
    {
        // Each new instance takes the next process-wide uid, starting at 0.
        m_uid = ++s_nextFreeUID;
    }

    /// <summary>
    /// Private constructor with JSON parsing
    /// </summary>
    /// <param name="_node">Parsing Node</param>
    private CSerializedDelivery(JSONNode _node)
    {
        // This path skips the uid counter; Clone copies the uid afterwards.
        FromJSON(_node, true);
    }

    /// <summary>
    /// Getter for content
    /// </summary>
    /// <returns>Content of delivery</returns>
    public CSerializedGarageEntity GetContent()
    {
        return m_content;
    }

    /// <summary>
    /// Getter and setter of UID
    /// </summary>
    public int uniqueId
    {
        get
        {
            return m_uid;
        }
        set
        {
            m_uid = value;
        }
    }

    /// <summary>
    /// Getter for Destroyed Switch
    /// </summary>
    public bool destroyed
    {
        // Deliveries never report themselves as destroyed.
        get { return false; }
    }

    /// <summary>
    /// Deserialize JSON Note to
    /// </summary>
    /// <param name="_node">Parsing JSON Node</param>
    /// <param name="_bComplete">complete JSON data in node</param>
    public void FromJSON(JSONNode _node, bool _bComplete)
    {
        if (_node["ig"] != null)
        {
            discard = _node["ig"].AsBool;
        }
        else
        {
            discard = false;
        }
        userId = _node["u"].AsInt;
        mongoId = _node["_id"].Value;
        // This mutates the caller's node: the content's uid is forced to -1 before parsing.
        _node["c"]["u"].AsInt = -1;
        m_content = new CSerializedGarageEntity(_node["c"]);
    }

    /// <summary>
    /// Serialize this to JSON Node
    /// </summary>
    /// <returns>JSON Node</returns>
    public JSONNode ToJSON()
    {
        return ToJSONDiff(null);
    }

    /// <summary>
    /// Serialize Diff to JSON Node
    /// </summary>
    /// <param name="_other">Serialize diff from other object</param>
    /// <returns>JSON Node</returns>
    public JSONNode ToJSONDiff(IJsonSerializable _other)
    {
        // Every field is always written; _other is ignored, so a diff is the same as the full
        // form.
        JSONNode node = new JSONClass();

        node["ig"].AsBool = discard;
        node["u"].AsInt = userId;
        node["_id"] = mongoId;
        // Requires content to be set, which normally happens through FromJSON.
        node["c"] = m_content.ToJSON();

        return node;
    }

    /// <summary>
    /// Clone method
    /// </summary>
    /// <returns>New serialized copy of this</returns>
    public IJsonSerializable Clone()
    {
        CSerializedDelivery c = new CSerializedDelivery(this.ToJSON());
        c.uniqueId = this.uniqueId;
        return c;
    }
}
