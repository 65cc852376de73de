using System;
using System.Collections.Generic;
using Dralavia.Xml;

namespace Dralavia.VSL
{
	/// <summary>
	/// Base of the nodes that read or change a variable node of their graph. The variable is named
	/// by the "variableName" attribute and found in the graph on first use; it must be of
	/// VariableType.
	/// </summary>
	public abstract class CVariableModifierBaseNode : CVSLNode
	{
		private string m_VariableName;
		private CVariableNode m_Variable;

		public abstract Type VariableType { get; }

		public CVariableNode Variable
		{
			get
			{
				if (m_Variable == null && ParentContainer != null)
				{
					foreach (CNode node in ParentContainer.Nodes)
					{
						CVariableNode variable = node as CVariableNode;
						if (variable != null && variable.Name == m_VariableName && variable.VariableType == VariableType)
						{
							m_Variable = variable;
							break;
						}
					}
				}
				return m_Variable;
			}
		}

		public override void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
		{
			base.Serialize(myNode, serializedContacts, useReflection);
			XmlHelper.AddAttribute(myNode, "variableName", m_VariableName);
		}

		public override void DeSerialize(XmlNode myNode)
		{
			base.DeSerialize(myNode);
			XmlHelper.ParseString(myNode, "variableName", out m_VariableName);
			m_Variable = null;
		}
	}
}
