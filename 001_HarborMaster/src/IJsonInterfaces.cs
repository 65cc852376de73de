/*
 * JSON contracts: parseable types read from and write to a JSONNode. Serializable types add a
 * read-only id, a destroyed state, a diff against another instance, and cloning.
 */
using UnityEngine;
using SimpleJSON;

public interface IJsonParseable
{
	void FromJSON(JSONNode _node, bool _bComplete);
	JSONNode ToJSON();
}

public interface IJsonSerializable : IJsonParseable
{
	//no setter!!!
	int uniqueId{get;}
	bool destroyed{get;}
	void FromJSON(JSONNode _node, bool _bComplete);
	JSONNode ToJSON();
	JSONNode ToJSONDiff(IJsonSerializable _other);
	IJsonSerializable Clone();
}
