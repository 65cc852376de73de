/*
 * Holds one named configuration value. It is either a leaf with a boxed int, float, string or
 * other registered type, or a group whose value is a dictionary of named children. Typed reads
 * test the stored object with an is check, so callers must ask for the exact stored type.
 */
using Dralavia.Utils;
using System;
using System.Collections.Generic;

public class CGlobalValue
{
	public string name;
	public Type type;
	/// <summary>
	/// Null for a global declared with neither a type nor a value, in which case both HasValue
	/// overloads return false.
	/// </summary>
	public object m_Value;

	public bool HasValue()
    {
        return m_Value != null;
    }

	public bool HasValue<T>()
    {
        return m_Value is T;
    }

    public T GetValue<T>()
    {
        // No conversion happens: a value stored as int 5 fails GetValue<float>() and throws
        // GameConfigException, as does a null value for any T.
        if (m_Value is T)
        {
            return (T)m_Value;
        }
        throw new GameConfigException("GlobalValue '" + name + "\' is of type " + type.Name + " and not of type " + typeof(T).Name);
    }

    public T GetChildValue<T>(string _globalName)
	{
		return ValueGroup[_globalName].GetValue<T>();
	}
	
    public CGlobalValue GetChild(string _childName)
	{
		return ValueGroup[_childName];
	}
	
	public bool HasChild(string _childName)
	{
		return ValueGroup.ContainsKey(_childName);
	}

	[Obsolete("Use GetValue<string>() instead.")]
	public string ValueString
	{
		get
		{
            return GetValue<string>();
		}
	}

	[Obsolete("Use GetValue<int>() instead.")]
	public int ValueInt
	{
		get
		{
            return GetValue<int>();
        }
	}
	
	[Obsolete("Use GetValue<float>() instead.")]
	public float ValueFloat
	{
		get
		{
            return GetValue<float>();
		}
	}
	
	public Dictionary<string, CGlobalValue> ValueGroup
	{
		get
		{
			// The check uses the declared type field, not the runtime object, so only globals
			// parsed as groups pass. A missing key in the returned dictionary then throws
			// KeyNotFoundException in the child getters.
			if(type == typeof(Dictionary<string, CGlobalValue>))
			{
				return (Dictionary<string, CGlobalValue>)m_Value;
			}
			else
			{
				throw new GameConfigException("m_Value is not of type Dictionary<string, CGlobalValue>");
			}
		}
	}
	
	public float GetFloat(string _globalName)
	{
		return ValueGroup[_globalName].GetValue<float>();
	}

	public int GetInt(string _globalName)
	{
		return ValueGroup[_globalName].GetValue<int>();
    }

	public string GetString(string _globalName)
	{
		return ValueGroup[_globalName].GetValue<string>();
    }

    public CWeightedIntSet GetWeightedIntSet(string _globalName)
    {
        return ValueGroup[_globalName].GetValue<CWeightedIntSet>();
    }



}
