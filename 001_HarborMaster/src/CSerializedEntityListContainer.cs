/*
 * Groups serialized entity lists by category, keeping at most one list per category, each typed
 * with the element type its category's attribute names. Entities go in through lazily created
 * lists, or whole lists are attached, also by merging another container. The JSON form is an
 * object keyed by category id, each value being that list's own JSON. FromJSON drops all current
 * content and rebuilds only the categories whose id appears in the node.
 */
using System;
using System.Collections.Generic;

using SimpleJSON;

public class CSerializedEntityListContainer {
	/// <summary>
	/// Each list's SerializableType is meant to match the type from its category's attribute, which
	/// AddEntityList asserts.
	/// </summary>
	private Dictionary<ESerializedEntityCategory, CSerializedEntityList> m_serializedEntityLists = new Dictionary<ESerializedEntityCategory, CSerializedEntityList>();

	public CSerializedEntityListContainer() {
	}

	public CSerializedEntityListContainer(JSONNode _node) {
		FromJSON(_node);
	}

	public bool IsEmpty() {
		return m_serializedEntityLists.Count == 0;
	}

	public bool ContainsEntityList(ESerializedEntityCategory _categ) {
		return m_serializedEntityLists.ContainsKey(_categ);
	}

	public CSerializedEntityList GetEntityListOrNull(ESerializedEntityCategory _categ) {
		if (m_serializedEntityLists.ContainsKey(_categ)) {
			return m_serializedEntityLists[_categ];
		} else {
			return null;
		}
	}

	/// <summary>
	/// Lazily creates the category's list with the element type from its attribute. For example,
	/// the first AddEntity for a category creates the list, and later calls reuse it.
	/// </summary>
	public CSerializedEntityList GetOrCreateEntityList(ESerializedEntityCategory _categ) {
		if (!m_serializedEntityLists.ContainsKey(_categ)) {
			Type type = SerializedEntityCategoryAttribute.GetSerializableType(_categ);
			m_serializedEntityLists[_categ] = new CSerializedEntityList(type);
		}
		return m_serializedEntityLists[_categ];
	}

	public void AddEntityList(ESerializedEntityCategory _categ, CSerializedEntityList _list) {
		CDralaviaDebug.Assert(_list != null, "Adding null is not allowed, to reduce possible states of this class.");
		CDralaviaDebug.Assert(!ContainsEntityList(_categ), "CSerializedEntityList of " + _categ + " already present.");
		CDralaviaDebug.Assert(SerializedEntityCategoryAttribute.GetSerializableType(_categ) == _list.SerializableType, "Type mismatch.");
		m_serializedEntityLists[_categ] = _list;
	}

	public void AddEntity(ESerializedEntityCategory _categ, IJsonSerializable _serializedEntity) {
		CSerializedEntityList list = GetOrCreateEntityList(_categ);
		list.Add(_serializedEntity);
	}

	/// <summary>
	/// Attaches the other container's list objects themselves, so both containers then share them.
	/// A category present in both trips the duplicate assert in AddEntityList.
	/// </summary>
	public void AddContainer(CSerializedEntityListContainer _container) {
		foreach (KeyValuePair<ESerializedEntityCategory, CSerializedEntityList> pair in _container.m_serializedEntityLists) {
			ESerializedEntityCategory entityCategory = pair.Key;
			CSerializedEntityList entityList = pair.Value;
			AddEntityList(entityCategory, entityList);
		}
	}

	public void FromJSON(JSONNode _node) {
		// Discards the current lists, then walks every enum value. JSON keys matching no category
		// id are ignored, and categories missing from the node stay absent.
		m_serializedEntityLists = new Dictionary<ESerializedEntityCategory, CSerializedEntityList>();
		foreach (ESerializedEntityCategory categ in Enum.GetValues(typeof(ESerializedEntityCategory))) {
			string nodeName = SerializedEntityCategoryAttribute.GetId(categ);
			if (_node[nodeName] != null) {
				Type serializableType = SerializedEntityCategoryAttribute.GetSerializableType(categ);
				CSerializedEntityList list = new CSerializedEntityList(serializableType);
				// Each list is read as a complete load.
				list.FromJSON(_node.GetProp(nodeName), true);
				m_serializedEntityLists[categ] = list;
			}
		}
	}

	public JSONNode ToJSON() {
		// Keys are the category ids from the attribute, the same ones FromJSON looks up, so an
		// empty container yields {}.
		JSONClass data = new JSONClass();
		foreach (KeyValuePair<ESerializedEntityCategory, CSerializedEntityList> pair in m_serializedEntityLists) {
			ESerializedEntityCategory categ = pair.Key;
			CSerializedEntityList list = pair.Value;
			string nodeName = SerializedEntityCategoryAttribute.GetId(categ);
			data[nodeName] = list.ToJSON();
		}
		return data;
	}
}
