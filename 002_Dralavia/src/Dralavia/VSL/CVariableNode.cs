using System;
using System.Collections.Generic;
using Dralavia.Xml;

namespace Dralavia.VSL
{
	/// <summary>
	/// Base of the nodes that store a variable of a graph. Its node name is the variable's name,
	/// which the get, set and counter nodes refer to. With SerializeToSaveGame set, the value is
	/// kept in the savegame.
	/// </summary>
	public abstract class CVariableNode : CVSLNode
	{
		public bool SerializeToSaveGame { get; set; }

		public abstract Type VariableType { get; }

		public override void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
		{
			base.Serialize(myNode, serializedContacts, useReflection);
			XmlHelper.AddAttribute(myNode, "serializeToSaveGame", SerializeToSaveGame.ToString());
		}

		public override void DeSerialize(XmlNode myNode)
		{
			base.DeSerialize(myNode);
			bool serialize;
			if (myNode.Attributes["serializeToSaveGame"] != null && XmlHelper.ParseBool(myNode, "serializeToSaveGame", out serialize))
			{
				SerializeToSaveGame = serialize;
			}
		}
	}
}
