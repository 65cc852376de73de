/*
 * Holds a float value for other nodes, loading its start value from XML and its current value from
 * a save game.
 */
using Dralavia.Xml;

namespace Dralavia.VSL
{
	/// <summary>
	/// Node for storing a float variable
	/// </summary>
	[VSLNode("Float Variable", "Variables/Float/", IsTriggerNode = true, CreateOutputExecutionNode = false)]
	public class CFloatVariableNode : CGenericVariableNode<float>
	{
		public CFloatVariableNode()
		{
		}

		public override void DeSerializeFromSaveGame(IVSLSerializable serialized)
		{
			base.DeSerializeFromSaveGame(serialized);
			// Writes the field, not Value, so restoring a save doesn't mark the container dirty.
			m_Value = serialized.GetFloat("v");
		}

		public override void DeSerialize(XmlNode myNode)
		{
			base.DeSerialize(myNode);
			XmlHelper.ParseFloat(myNode, "initialValue", out m_InitialValue);
			m_Value = m_InitialValue;
		}
	}
}
