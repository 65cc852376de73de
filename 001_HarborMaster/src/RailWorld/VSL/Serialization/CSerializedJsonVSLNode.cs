/*
 * Holds one node's savegame state as SimpleJSON values keyed by string. Nodes write through the
 * typed Set overloads, which wrap each value in JSONData, and read through the typed getters.
 * ToJSON and FromJSON turn the whole set into a JSON object and back, with the isPersistent flag
 * stored under the key "p".
 */
using System.Collections.Generic;
using Dralavia.VSL;
using SimpleJSON;

namespace RailWorld.VSL.Serialization
{
	public class CSerializedJsonVSLNode : IVSLSerializable
	{
		public bool isPersistent;
		private Dictionary<string, JSONNode> m_Data = new Dictionary<string, JSONNode>();
		
		/// <summary>
		/// Returns value for the given key. Null if the key is not present.
		/// </summary>
		public JSONNode this[string key]
		{
			get
			{
				if (m_Data.ContainsKey(key))
				{
					return m_Data[key];
				}
				
				return null;
			}
			set
			{
				if (m_Data.ContainsKey(key))
				{
					m_Data[key] = value;
				}
				else
				{
					m_Data.Add(key, value);
				}
			}
		}
		
		public bool HasAnyValues()
		{
			return m_Data.Count > 0;
		}
		
		public bool HasValue(string key)
		{
			return m_Data.ContainsKey(key);
		}
		
		/// <summary>
		/// The typed getters index the dictionary directly and throw KeyNotFoundException for a
		/// missing key, unlike the indexer, so check HasValue first.
		/// </summary>
		public bool GetBool(string key)
		{
			return m_Data[key].AsBool;
		}
		
		public float GetFloat(string key)
		{
			return m_Data[key].AsFloat;
		}
		
		public int GetInt(string key)
		{
			return m_Data[key].AsInt;
		}
		
		public string GetString(string key)
		{
			return m_Data[key].Value;
		}
		
		public void Set(string key, bool value)
		{
			JSONData jsonData = new JSONData(value);
			this[key] = jsonData;
		}
		
		public void Set(string key, string value)
		{
			JSONData jsonData = new JSONData(value);
			this[key] = jsonData;
		}
		
		public void Set(string key, float value)
		{
			JSONData jsonData = new JSONData(value);
			this[key] = jsonData;
		}
		
		public void Set(string key, int value)
		{
			JSONData jsonData = new JSONData(value);
			this[key] = jsonData;
		}

		public void FromJSON(JSONNode _node)
		{
			if (_node.Keys != null)
			{
				foreach (string key in _node.Keys)
				{
					// Add expects a fresh instance, because a key already present throws
					// ArgumentException. The "p" key is copied into the data as well, and ToJSON
					// writes it again from isPersistent.
					m_Data.Add(key, _node[key]);
				}
				
				if (_node["p"] != null)
				{
					isPersistent = true;
				}
			}
		}
		
		public JSONNode ToJSON()
		{
			JSONNode node = new JSONClass();
			
			foreach (KeyValuePair<string, JSONNode> idpPair in m_Data)
			{
				node[idpPair.Key] = idpPair.Value;
			}
			
			if (isPersistent)
			{
				node["p"].AsBool = true;
			}
			
			return node;
		}
	}
}
