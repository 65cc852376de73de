/*
 * Stores one achievement's state (its id, version, done and claimed flags) plus a map of
 * serialized VSL nodes keyed by node id, and moves it to and from JSON. FromJSON reads the short
 * keys, keeps the whole root node for GetNodes and rebuilds the node map from the n object. ToJSON
 * writes the same keys back, and Clone round-trips through ToJSON and the parsing constructor.
 */
namespace HarborMaster
{
using System.Collections.Generic;

using SimpleJSON;

using RailWorld.VSL.Serialization;

public class CSerializedAchievement : 
	IJsonParseable, IJsonSerializable, ISerializedVSLContainer
{
	public int uid;
	public int versionNumber;
	public bool isDone;
	public bool isClaimed;
	
	//storage for migration quests
	public int alvarioId = -1;
	
	private Dictionary<int, CSerializedJsonVSLNode> m_SerializedNodes = new Dictionary<int, CSerializedJsonVSLNode>();
	
	/// <summary>
	/// Whole Serialized Data stored for later access.
	/// Currently only with access methods.
	/// </summary>
	private JSONNode   m_RootNode;
	
	public
	CSerializedAchievement()
	{
		// nothing to do here
	}

	public
	CSerializedAchievement(JSONNode _node)
	{
		FromJSON(_node, true);
	}
	
	// Implementation of IUniquelyIdentifyable interface
	public int uniqueId     { get { return uid; } }
	/// <summary>
	/// Always false, because achievements have no destroyed state here.
	/// </summary>
	public bool destroyed   { get { return false; } }
	
	/// <summary>
	/// Gets nodes of the JSON bool.
	/// </summary>
	/// <returns>The nodes node for quest settings. Or null if not existing.</returns>
	public JSONNode GetNodes()
	{
		// Null before any FromJSON call, for example after the parameterless constructor.
		if (m_RootNode != null)
			return m_RootNode["n"];
		return null;
	}
	
	public void AddSerializedNode(int id, CSerializedJsonVSLNode serialized)
	{
		// A duplicate id keeps the first entry and only logs an error.
		if (!m_SerializedNodes.ContainsKey(id))
			m_SerializedNodes.Add(id, serialized);
		else
			CDralaviaDebug.LogError("Serialized Quest '" + uid + "' already contains a serialization for id " + id);
	}

    public void FromJSON(JSONNode _node, bool _bComplete)
    {
    	try {
	    	m_RootNode = _node;
	    	
			uid = _node.GetProp("u").AsInt;
			
			if(_node["up"] != null)
				alvarioId = _node["up"].AsInt;
				
			if (_node["v"] != null)
				versionNumber = _node["v"].AsInt;

			if (_node["c"] != null)
				isClaimed = _node["c"].AsBool;
			
			if (_node["d"] != null)
				isDone = _node["d"].AsBool;
			
			// An absent or empty n keeps the current node map unchanged.
			if (_node["n"] != null && _node["n"].Count > 0)
			{
				if (_node["n"].Keys == null)
				{
					throw new SimpleJSON.JSONException("Serialized achievement node 'n' is no dictionary but: " + _node["n"].ToString());
				}
				else
				{
					m_SerializedNodes = new Dictionary<int, CSerializedJsonVSLNode>();
					
					foreach (string itKey in _node["n"].Keys)
					{
						int nodeId = -1;
						
						int.TryParse(itKey, out nodeId);
						if (nodeId == -1)
						{
							throw new SimpleJSON.JSONException("Achievement node key must be an integer: " + itKey);
						}
						else
						{
							m_SerializedNodes[nodeId] = new CSerializedJsonVSLNode();
							m_SerializedNodes[nodeId].FromJSON(_node["n"][itKey]);
						}
					}
				}
			}
		}
		catch (JSONException e)
        {
            // Rethrows with the offending JSON text appended, while errors other than
            // JSONException pass through unwrapped.
            throw new JSONException("Error parsing JSON AchievementData: " + e.Message + " JSON:" + _node.ToString());
        }
    }

    public JSONNode ToJSON()
    {
        return ToJSONDiff(null);
    }

    public JSONNode ToJSONDiff(IJsonSerializable _other)
    {
		// The cast fails for arguments of another type, and other is not used afterwards, so the
		// output is always the full state rather than a diff.
		CSerializedAchievement other = (CSerializedAchievement)_other;
		
		JSONClass ret = new JSONClass();
		ret["u"].AsInt = uid;
		ret["up"].AsInt = alvarioId;
		ret["v"].AsInt = versionNumber;

		ret["d"].AsBool = isDone;
		ret["c"].AsBool = isClaimed;

		var serializedNodes = new JSONClass();
		
		foreach (var nodeData in m_SerializedNodes)
		{
			// Null node entries are skipped, so they vanish after a Clone round trip.
			if (nodeData.Value != null)
			{
				serializedNodes[nodeData.Key.ToString()] = nodeData.Value.ToJSON();
			}
		}
		
		ret["n"] = serializedNodes;
			
		return ret;
    }

    public IJsonSerializable Clone()
    {
		return new CSerializedAchievement(ToJSON());
    }
}
}
