namespace HarborMaster
{
using System;

using SimpleJSON;

public class CSerializedGarageEntity : IJsonParseable, IJsonSerializable
{
	public EGarageEntryType entryType = EGarageEntryType.UNDEFINED;
	public int uid = -1;
	public int timestamp = -1;
	public int descId = -1;
	public IJsonParseable entryData;
	private bool m_bDestroyed = false;

	public
	CSerializedGarageEntity()
	{
		// nothing to do here
	}

	public
	CSerializedGarageEntity(JSONNode _node)
	{
		FromJSON(_node, true);
	}

	// Implementation of IUniquelyIdentifyable interface
	public int uniqueId { get { return uid; } }
	public bool destroyed { get { return m_bDestroyed; } set { m_bDestroyed = value; } }

	public void FromJSON(JSONNode _node, bool _bComplete)
	{
		uid = _node.GetProp("u").AsInt;
		// Any "d" key marks the entity destroyed, whatever its value; the rest of the node is then
		// ignored.
		if (_node["d"] != null)
		{
			m_bDestroyed = true;
		}
		if (!m_bDestroyed)
		{
			entryType = (EGarageEntryType)_node.GetProp("et").AsInt;
			if (_node["t"] != null)
				timestamp = _node["t"].AsInt;

			if (_node["i"] != null)
				descId = _node["i"].AsInt;

			// create correct id class for parsing underlying data
			entryData = GarageEntryTypeAttribute.CreateSerializableInstance((Enum)entryType);

			if (_node["e"] != null)
			{
				if (entryData != null)
				{
					JSONNode cleanedNode = _node.GetProp("e");
					// This writes into the source node, so the caller's JSON gets its "e.u" set to
					// -1 as well.
					cleanedNode["u"].AsInt = -1; // provide dummy uid to do a clean construct

					entryData.FromJSON(cleanedNode, false);
				}
				else
				{
					// Data is present but the entry type has no serializable class, so it is
					// dropped and only logged.
					CDralaviaDebug.LogError("There is serialized entry data but no associated serializable instance for garage entity with uid: " + uid);
				}
			}
		}
	}

	public JSONNode ToJSON()
	{
		return ToJSONDiff(null);
	}

	/// <summary>
	/// Creates a serialized representation of the difference between this object and another.
	/// This is currently not implemented properly as it will just create a full serialized version.
	/// </summary>
	/// <returns>The one object json diff.</returns>
	/// <param name="_other">Other object, null to create full node</param>
	public JSONNode ToJSONDiff(IJsonSerializable _other)
	{
		JSONNode node = new JSONClass();

		node["u"].AsInt = uid;

		if (m_bDestroyed)
		{
			// A destroyed entity serializes as just its uid and the "d" marker.
			node["d"].AsInt = 1;
		}
		else
		{
			node["et"].AsInt = (int)entryType;

			if (descId != -1) // only write init description data on newly created entities
				node["i"].AsInt = descId;

			if(entryData != null)
				node["e"] = entryData.ToJSON();

			if (timestamp != -1) // optional timestamp in case this entity was spawned by a certain player action (for example help action)
				node["t"].AsInt = timestamp;
		}

		return node;
	}

	/// <summary>
	/// Creates a copy of this object.
	/// </summary>
	/// <returns>The clone.</returns>
	public IJsonSerializable Clone()
	{
		// A clone of a destroyed entity stays destroyed because "d" is written.
		return new CSerializedGarageEntity(ToJSON());
	}
}
}
