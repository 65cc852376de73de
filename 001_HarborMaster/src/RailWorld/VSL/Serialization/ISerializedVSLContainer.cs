/*
 * Serializable container of VSL nodes: returns them as JSON and adds serialized nodes by integer
 * id.
 */
using Dralavia;

using UnityEngine;

using Ms = SimpleJSON;


namespace RailWorld.VSL.Serialization
{
	public interface ISerializedVSLContainer : IJsonParseable, IJsonSerializable
	{
        Ms.JSONNode GetNodes();
		void AddSerializedNode(int id, CSerializedJsonVSLNode serialized);
	}
}
