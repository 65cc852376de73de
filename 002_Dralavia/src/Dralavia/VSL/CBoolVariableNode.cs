/*
 * Holds a bool value for other nodes, loading its start value from XML and its current value from
 * a save game.
 */
using Dralavia.Xml;

namespace Dralavia.VSL
{
	/// <summary>
	/// Node for storing a bool variable.
	/// </summary>
	[VSLNode("Bool Variable", "Variables/Bool/", IsTriggerNode = true, CreateOutputExecutionNode = false)]
	public class CBoolVariableNode : CGenericVariableNode<bool>
	{
		public CBoolVariableNode()
		{
		}

		public override void DeSerializeFromSaveGame(IVSLSerializable serialized)
		{
			base.DeSerializeFromSaveGame(serialized);
			// Writes the field, not Value, so restoring a save doesn't mark the container dirty.
			m_Value = serialized.GetBool("v");
		}

		public override void DeSerialize(XmlNode myNode)
		{
			base.DeSerialize(myNode);
			XmlHelper.ParseBool(myNode, "initialValue", out m_InitialValue);
			m_Value = m_InitialValue;
		}


	}
}
