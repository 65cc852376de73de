/*
 * Keeps a string-to-string statistics map and converts it to and from CSerializedStatisticsData by
 * copying each entry.
 */
namespace HarborMaster
{
using Dralavia;
using System.Collections.Generic;

public class CStatisticsData
{
	Dictionary<string, string> m_data=new Dictionary<string, string>();
	
	public
	CStatisticsData()
	{
	}
	
	public void Clear()
	{
		// Replaces the dictionary instead of clearing it, so a Keys collection taken earlier keeps
		// showing the old entries.
		m_data=new Dictionary<string, string>();
	}

	public Dictionary<string, string>.KeyCollection Keys
	{
		get { return m_data.Keys; }
	}
	
	public void SetValue(string _key, string _value)
	{
		m_data[_key] = _value;
	}
	public string GetValue(string _key)
	{
		// Returns null for missing keys.
		string value;
		m_data.TryGetValue(_key, out value);
		return value;
	}

	public void DeSerialize(CSerializedStatisticsData _serialData)
	{
		Clear();
		
		foreach(var kvp in _serialData.data)
		{
			m_data[kvp.Key]=kvp.Value;
		}
	}
	public CSerializedStatisticsData Serialize()
	{
		var ret=new CSerializedStatisticsData();
		foreach(string key in m_data.Keys)
		{
			ret.data[key]=m_data[key];
		}
		return ret;
	}
}
}
