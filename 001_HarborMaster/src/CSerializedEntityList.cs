using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Class for serialized lists
/// </summary>
public class CSerializedEntityList
{
    /// <summary>
    /// Entities are kept both in order (m_list) and by uniqueId (m_dict). Both must change
    /// together.
    /// </summary>
    private Type m_serializableType;
    private List<IJsonSerializable> m_list = new List<IJsonSerializable>();
    private Dictionary<int, IJsonSerializable> m_dict = new Dictionary<int, IJsonSerializable>();

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="_serializableType">Serializable type</param>
    public CSerializedEntityList(Type _serializableType)
    {
        CDralaviaDebug.Assert(typeof(IJsonSerializable).IsAssignableFrom(_serializableType), _serializableType + " must implement IJsonSerializable.");
        m_serializableType = _serializableType;
    }

    /// <summary>
    /// Getter for serializable type
    /// </summary>
    /// <returns></returns>
    public Type SerializableType
    {
        get { return m_serializableType; }
    }

    /// <summary>
    /// Clears the lists
    /// </summary>
    public void Clear()
    {
        // New collections replace the old ones rather than being cleared, so any earlier
        // references keep their old contents.
        m_list = new List<IJsonSerializable>();
        m_dict = new Dictionary<int, IJsonSerializable>();
    }

    /// <summary>
    /// Adds a new element to serialized entity list
    /// </summary>
    /// <param name="_serializedEntity">New element</param>
    public void Add(IJsonSerializable _serializedEntity)
    {
        if (_serializedEntity.GetType() != this.SerializableType && !_serializedEntity.GetType().IsSubclassOf(this.SerializableType))
        {
            CDralaviaDebug.Assert(_serializedEntity.GetType() == this.SerializableType, "Type mismatch. Expecting (or Derived From): " + this.SerializableType + " Have: " + _serializedEntity.GetType());
        }
        // A duplicate uid only asserts; Dictionary.Add then throws if it runs.
        CDralaviaDebug.Assert(!m_dict.ContainsKey(_serializedEntity.uniqueId), "entity with uid " + _serializedEntity.uniqueId + " already in list");

        m_dict.Add(_serializedEntity.uniqueId, _serializedEntity);
        m_list.Add(_serializedEntity);
    }

    /// <summary>
    /// Adds a new element to serialized entity list or replaces duplicates
    /// </summary>
    /// <param name="_serializedEntity">New element</param>
    public void AddOrReplace(IJsonSerializable _serializedEntity)
    {
        // A missing uid is ignored, so this also adds fresh entries.
        RemoveByUID(_serializedEntity.uniqueId);
        Add(_serializedEntity);
    }

    /// <summary>
    /// Size of list
    /// </summary>
    /// <returns>Number of elements</returns>
    public int Count
    {
        get
        {
            return m_list.Count;
        }
    }

    /// <summary>
    /// Getter and Setter for indexing by number
    /// </summary>
    /// <param name="aIndex">Index position</param>
    /// <returns>Element on position if valid</returns>
    public IJsonSerializable this[int aIndex]
    {
        get
        {
            if (aIndex < 0 || aIndex >= m_list.Count)
                throw new System.ArgumentOutOfRangeException("Index " + aIndex + " is out of bounds.");
            return m_list[aIndex];
        }
        set
        {
            if (aIndex < 0 || aIndex >= m_list.Count)
                throw new System.ArgumentOutOfRangeException("Index " + aIndex + " is out of bounds.");
            m_dict.Remove(m_list[aIndex].uniqueId);
            m_dict[value.uniqueId] = value;
            m_list[aIndex] = value;
        }
    }

    /// <summary>
    /// Accesses the list by UID
    /// </summary>
    /// <param name="_uid">UID of object</param>
    /// <returns>Referenced object or null</returns>
    public IJsonSerializable GetByUID(int _uid)
    {
        if (m_dict.ContainsKey(_uid))
        {
            return m_dict[_uid];
        }
        return null;
    }

    /// <summary>
    /// Create a serialized entity by JSON parsing
    /// </summary>
    /// <param name="_type">Type of object</param>
    /// <param name="_node">Data Node</param>
    /// <returns>New Object</returns>
    public IJsonSerializable CreateSerializedEntity(Type _type, JSONNode _node)
    {
        IJsonSerializable entity = null;

        Type type = typeof(CSerializedEntityTyped);
        // Typed entities choose their concrete class from the node itself; everything else needs a
        // parameterless constructor.
        if (_type == type || _type.IsSubclassOf(type))
        {
            entity = CSerializedEntityTyped.CreateTypedObject(_node);
        }
        else
        {
            entity = (IJsonSerializable)Activator.CreateInstance(_type);
        }

        return entity;
    }

    /// <summary>
    /// Remove by UID
    /// </summary>
    /// <param name="_uid">UID of object</param>
    /// <returns>Removed object</returns>
    public IJsonSerializable RemoveByUID(int _uid)
    {
        if (m_dict.ContainsKey(_uid))
        {
            IJsonSerializable result = m_dict[_uid];
            m_dict.Remove(_uid);
            // List.Remove is linear in the list size.
            m_list.Remove(result);
            return result;
        }
        return null;
    }
    /// <summary>
    /// Deserialize Node to list
    /// </summary>
    /// <param name="_node">Parsing Node</param>
    /// <param name="_bComplete">Complete data in Node</param>
    public void FromJSON(JSONNode _node, bool _bComplete)
    {
        // This fully replaces the contents even when _bComplete is false.
        Clear();
        for (int i = 0; i < _node.Count; ++i)
        {

            // Entries whose value is the string "null" are skipped.
            if (_node[i].Value == "null")
            {
                continue;
            }

            try
            {
                IJsonSerializable entity = null;

                entity = CreateSerializedEntity(this.m_serializableType, _node[i]); 

                entity.FromJSON(_node[i], _bComplete);
                Add(entity);
            }
            catch (Exception e)
            {
                CDralaviaDebug.LogError("Error deserializing " + this.m_serializableType + ": " + e.ToString());
            }
        }

    }


    /// <summary>
    /// Serialize list to JSON node
    /// </summary>
    /// <returns>JSON Node</returns>
    public JSONNode ToJSON()
    {
        JSONArray node = new JSONArray();
        for (int i = 0; i < m_list.Count; ++i)
        {
            node.Add(m_list[i].ToJSON());
        }
        return node;
    }

    /// <summary>
    /// Serialized copy of this
    /// </summary>
    /// <returns>New object based on this</returns>
    public CSerializedEntityList Clone()
    {
        // A deep copy made through full JSON, with _bComplete set to true.
        CSerializedEntityList c = new CSerializedEntityList(this.m_serializableType);
        c.FromJSON(this.ToJSON(),true);
        return c;
    }
}
