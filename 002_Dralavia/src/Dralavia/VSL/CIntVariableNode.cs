/*
 * Holds an int value for other nodes, loading its start value from XML and its current value from
 * a save game.
 */
using Dralavia.Xml;

namespace Dralavia.VSL
{
	/// <summary>
	/// Node for storing an int variable
	/// </summary>
	[VSLNode("Int Variable", "Variables/Int/", IsTriggerNode = true, CreateOutputExecutionNode = false)]
	public class CIntVariableNode : CGenericVariableNode<int>
	{
		public CIntVariableNode()
		{
		}

		public override void DeSerializeFromSaveGame(IVSLSerializable serialized)
		{
			base.DeSerializeFromSaveGame(serialized);
			m_Value = serialized.GetInt("v");
		}

		public override void DeSerialize(XmlNode myNode)
		{
			base.DeSerialize(myNode);
			XmlHelper.ParseInt(myNode, "initialValue", out m_InitialValue);
			// The runtime value starts equal to the loaded initial value.
			m_Value = m_InitialValue;
		}
	}
}
