/*
 * Keeps free-form key/value data in a JSON object and merges it into a parent node under a key
 * prefix, as the serialized character does with "U". FromJSON strips the prefix when reading, and
 * ToJSON and ToJSONDiff add it back when writing.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using System;
public class CSerializableUserData{

	protected JSONNode m_UserData = new JSONClass();

	public CSerializableUserData() {
	}

    public Dictionary<string, JSONNode>.KeyCollection Keys
    {
        get
        {
            return m_UserData.Keys;
        }
    }

	public void SetUserData(string _Key, int _Value) {
		m_UserData[_Key].AsInt = _Value;
	}

	public void SetUserData(string _Key, float _Value) {
		m_UserData[_Key].AsFloat = _Value;
	}

	public void SetUserData(string _Key, string _Value) {
		m_UserData[_Key] = _Value;
	}

	public int GetUserDataInt(string _Key, int _Default) {
		return m_UserData.GetProp(_Key, _Default);
	}

	public float GetUserDataFloat(string _Key, float _Default) {
		return m_UserData.GetProp(_Key, _Default);
	}

	public string GetUserData(string _Key, string _Default) {
		return m_UserData.GetProp(_Key, _Default);
	}

	public int GetUserDataInt(string _Key) {
		return m_UserData[_Key].AsInt;
	}
	
	public float GetUserDataFloat(string _Key) {
		return m_UserData[_Key].AsFloat;
	}
	
	public string GetUserData(string _Key) {
		return m_UserData[_Key];
	}

	public bool HasUserData(string _Key) {
		return (m_UserData[_Key] != null);
	}

	internal void FromJSON(JSONNode _Node, string _Prefix) {
		foreach (KeyValuePair<string, JSONNode> item in _Node.Kvps) {
			// Keys without the prefix are skipped; for example, "Ucolor" with prefix "U" is stored
			// as "color". Existing entries stay unless a read key overwrites them.
			if (item.Key.StartsWith(_Prefix)) {
				string key = item.Key.Substring(_Prefix.Length);
				m_UserData[key] = item.Value;
			}
		}
	}

	internal void ToJSON(JSONNode _Node, string _Prefix) {
        foreach (KeyValuePair<string, JSONNode> item in m_UserData.Kvps)
        {
			_Node[_Prefix + item.Key] = item.Value; 
        }
	}

	internal void ToJSONDiff(JSONNode _Node, string _Prefix, CSerializableUserData _Other) {
        foreach (KeyValuePair<string, JSONNode> item in m_UserData.Kvps)
        {
			// An entry is written when there is no baseline, when only one side has it, or when
			// the two text forms differ; entries found only in _Other are not written.
			if (_Other == null || 
			    ((m_UserData[item.Key] == null) != (_Other.m_UserData[item.Key] == null)) ||
			    (m_UserData[item.Key].ToString() != _Other.m_UserData[item.Key].ToString())) {
				_Node[_Prefix + item.Key] = item.Value; 
			}
        }
	}
}
