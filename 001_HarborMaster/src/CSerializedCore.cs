using SimpleJSON;

/// <summary>
/// Serialized core class
/// </summary>
public class CSerializedCore : IJsonParseable, IJsonSerializable
{

    /// <summary>
    /// UID of object
    /// </summary>
    int m_uid = -1;


    /// <summary>
    /// STATIC ID of object
    /// </summary>
    public int id = -1;

    /// <summary>
    /// Destroyed switch
    /// </summary>
    private bool m_bDestroyed = false;

    /// <summary>
    /// Constructor
    /// </summary>
    public CSerializedCore()
    {
    }

    /// <summary>
    /// Constructor with json parsing
    /// </summary>
    /// <param name="_node">Parsing Node</param>
    public CSerializedCore(JSONNode _node)
    {
        FromJSON(_node, true);
    }

    /// <summary>
    /// UID Getter Setter
    /// </summary>
    public int uid { 
        get { 
            return m_uid; 
        } 
        set {
            m_uid = value;
        }
    }

    /// <summary>
    /// Clone method
    /// </summary>
    /// <returns>New copy of this</returns>
    public virtual IJsonSerializable Clone()
    {
        return new CSerializedCore(ToJSON());
    }

    public int uniqueId
    {
        get
        {
            return uid;
        }
    }

    /// <summary>
    /// Destroyed Getter Setter
    /// </summary>
    public bool destroyed
    {
        get
        {
            return m_bDestroyed;
        }
        set
        {
            m_bDestroyed = value;
        }
    }

    /// <summary>
    /// Deserializes a Node into Serialized Core
    /// </summary>
    /// <param name="_node">Parsing JSON Node</param>
    /// <param name="_bComplete">Complete JSON Data in Node</param>
    public virtual void FromJSON(JSONNode _node, bool _bComplete)
    {
        // "u" is always read, even for a partial node.
        uid = _node.GetProp("u").AsInt;
        // "i" is optional in diffs, but a complete node always sets id. With "i" absent, that
        // becomes GetProp's result, and an id of -1 means destroyed.
        if ((_node["i"] != null) || _bComplete)
        {
            id = _node.GetProp("i").AsInt;
            destroyed = (id == -1);
        }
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
    public virtual JSONNode ToJSONDiff(IJsonSerializable _other)
    {
        CSerializedCore other = (CSerializedCore)_other;
        JSONClass node = new JSONClass();
        // The uid is always written, so a diff can be matched to its entity.
        node["u"].AsInt = uid;

        if (destroyed)
        {
            // Being destroyed is encoded as an id of -1 and is written even when unchanged.
            node["i"].AsInt = -1;
        }
        else if (other == null || id != other.id)
        {
            node["i"].AsInt = id;
        }

        return node;
    }
}
