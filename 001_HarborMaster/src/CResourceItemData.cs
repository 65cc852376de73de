using Dralavia;
using System;

/// Lists a pair of a resource and an amount.
/// The data can be used to create the amount of the resource items.
[Serializable]
public class CResourceItemData : IJsonParseable
{
    /// <summary>
    /// Type of the resource.
    /// </summary>
    public CRTypes.SResourceInfo resource;

    /// <summary>
    /// Amount of the resource to create.
    /// </summary>
    public int amount = 1;

    #region Constructors

    public CResourceItemData(CRTypes.SResourceInfo _resourceInfo, int _amount)
    {
        this.resource = _resourceInfo;
        this.amount = _amount;
    }

    public CResourceItemData(CRTypes.EResourceType _type, int _amount)
    {
        this.resource = new CRTypes.SResourceInfo(_type);
        this.amount = _amount;
    }

    public CResourceItemData(SimpleJSON.JSONNode _node)
    {
        FromJSON(_node);
    }

    /// <summary>
    /// Empty constructor for the json parser.
    /// </summary>
    public CResourceItemData()
    {
    }

    #endregion

    /// <summary>
    /// Type of the resource.
    /// </summary>
    public CRTypes.EResourceType type
    {
        get { return resource.type; }
    }

    /// <summary>
    /// Sub type of the resource.
    /// </summary>
    public int subResourceType
    {
        get { return resource.subType; }
    }



    public SimpleJSON.JSONNode ToJSON()
    {
        SimpleJSON.JSONNode node = new SimpleJSON.JSONClass();

        resource.ToJSON(node);
        // The amount is stored under key "a" next to the resource fields; FromJSON reads the same
        // key back.
        node["a"].AsInt = amount;

        return node;
    }
    public void FromJSON(SimpleJSON.JSONNode _node)
    {
        FromJSON(_node, true);
    }
    /// <summary>
    /// _bComplete is not used; both overloads parse the same way.
    /// </summary>
    public void FromJSON(SimpleJSON.JSONNode _node, bool _bComplete)
    {
        resource = CRTypes.SResourceInfo.FromJSON(_node);
        amount = _node["a"].AsInt;
    }

    /// <summary>
    /// Deeply clones the item data.
    /// </summary>
    /// <returns>The cloned instance of the item data.</returns>
    public CResourceItemData Clone()
    {
        // Makes a new item from the same resource info and amount.
        CResourceItemData result = new CResourceItemData(resource, amount);
        return result;
    }

    /// <summary>
    /// Simple debug dump of the item data content.
    /// </summary>
    /// <returns>The textual description of the item data content.</returns>
    public string GetInfoString()
    {
        return System.String.Format("{0} Amount: {1}", this.resource.ToString(), this.amount);
    }
}
