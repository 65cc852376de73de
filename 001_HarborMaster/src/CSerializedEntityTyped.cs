using System;
using System.Collections.Generic;
using System.Reflection;

using SimpleJSON;

// Requires that the real type inherits from CSerializedEntityTyped.
public class CSerializedEntityTyped : CSerializedEntity {
	private int type;

	public CSerializedEntityTyped() {
		// The type id is a checksum of the full class name, so renaming or moving a subclass
		// changes its id in saved data.
		type = CChecksumCalculator.Instance.ComputeChecksum(GetType().FullName);
		FetchTypes();
	}

	public CSerializedEntityTyped(JSONNode _node) {
		FromJSON(_node, true);
	}

	private static Dictionary<int, Type> m_RegisteredClasses = new Dictionary<int, Type>();

	/// <summary>
	/// Scans every loaded assembly once, on the first construction; the static instance below
	/// triggers it at class load.
	/// </summary>
	private void FetchTypes() {
		if (m_RegisteredClasses.Count == 0) {
			// find out which typed entities got loaded by reflection
			// and remember their ids
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			foreach (Assembly assembly in assemblies) {
				Type[] types;
				try {
					types = assembly.GetTypes();
				} catch (ReflectionTypeLoadException e) {
					types = e.Types;
				}

				foreach (Type t in types) {
					if (t != null && t.IsSubclassOf(typeof(CSerializedEntityTyped))) {
						// construct uid like in the constructor
						int id = CChecksumCalculator.Instance.ComputeChecksum(t.FullName);
						// check for double id and print error
						if (m_RegisteredClasses.ContainsKey(id)) {
							// two classes map to the same id
							throw new GameConfigException("SlotFactory already contains a entry for id: " + id);
						} else {
							m_RegisteredClasses[id] = t;
						}
					}
				}
			}
		}
	}

	// constructs uninitialized object
	private static CSerializedEntityTyped m_Instance = new CSerializedEntityTyped();

	// constructs and initializes object from json
	public static CSerializedEntityTyped CreateTypedObject(JSONNode _node) {
		// A throwaway base instance reads only the "T" id, which then picks the concrete subclass.
		CSerializedEntityTyped temp = new CSerializedEntityTyped();

		try {
			temp.FromJSON(_node, false);
		}
		catch (Exception e) {
			throw new GameConfigException("Create Typed Object Fetch failed.", e);
		}

		// The returned object holds only its type; the caller still has to fill its fields from
		// JSON.
		return CreateTypedObject(temp.type);
	}

	// constructs uninitialized object
	private static CSerializedEntityTyped CreateTypedObject(int _TypeId) {
		Type eType;
		// new object instance
		if (m_RegisteredClasses.TryGetValue(_TypeId, out eType)) {
			CSerializedEntityTyped entity = (CSerializedEntityTyped)Activator.CreateInstance(eType);
			entity.type = _TypeId;
			return entity;
		}

		throw new GameConfigException("Could not create Entity of type: " + _TypeId + " no such type known!");
	}

	public override IJsonSerializable Clone() {
		return new CSerializedEntityTyped(ToJSON());
	}

	public override void FromJSON(JSONNode _node, bool _bComplete) {
		base.FromJSON(_node, _bComplete);

		type = (int)_node.GetProp("T").AsInt;
	}

	public override JSONNode ToJSONDiff(IJsonSerializable _other) {
		JSONNode data = base.ToJSONDiff(_other);
		data["T"].AsInt = type;
		return data;
	}
}
