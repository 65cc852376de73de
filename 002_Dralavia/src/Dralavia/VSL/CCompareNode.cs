/*
 * Compares two int inputs with a chosen operator on each Update, writes the result to the "Value"
 * output and fires either the "On True" or the "On False" exec output. The operator is kept in
 * OperatorType and round-trips through XML as the enum member name in the "operatorType"
 * attribute.
 */
using System.Reflection;
using Dralavia.Xml;
using System.Collections.Generic;

namespace Dralavia.VSL
{
	/// <summary>
	/// Outputs true or false if comparison between input values A and B are true or false.
	/// </summary>
	[VSLNode("Comparer", "Logic/")]
	[ObfuscationAttribute(Feature = "renaming", ApplyToMembers = false)]
	[NodeInputContact("Input A", typeof(CIntContact))]
	[NodeOutputContact("On True", typeof(CExecContact))]
	[NodeOutputContact("On False", typeof(CExecContact))]
	[NodeInputContact("Input B", typeof(CIntContact))]
	[NodeOutputContact("Value", typeof(CBoolContact))]
	public class CCompareNode : CVSLNode
	{
		//Type of comparison
		public enum CompareType
		{
			/// <summary>
			/// Equal is 0, the default value, so a node whose XML lacks "operatorType" compares for
			/// equality.
			/// </summary>
			Equal = 0,
			NotEqual,
			Greater,
			GreaterEqual,
			Less,
			LessEqual
		}
		public CompareType OperatorType {get; set;}
		
		public CCompareNode()
		{
		}
		
		public override void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
		{
			base.Serialize(myNode, serializedContacts, useReflection);
			XmlAttribute compareTypeAttr = new XmlAttribute(myNode);
			compareTypeAttr.Name = "operatorType";
			compareTypeAttr.InnerText = OperatorType.ToString();
			myNode.AddAttribute(compareTypeAttr);
		}

		public override void DeSerialize(XmlNode myNode)
		{
			base.DeSerialize(myNode);
			string compTypeStr;
			if (!XmlHelper.ParseString(myNode, "operatorType", out compTypeStr))
			{
				return;
			}
			// The stored text is the enum member name written by Serialize, such as
			// "GreaterEqual".
			OperatorType = EnumExtensions.CEnumExtensions.ToEnum<CompareType>(compTypeStr);
		}
		
		public override void Update()
		{
			base.Update();
			//Find true/false output contacts
			CExecContact trueContact = GetOutput("On True") as CExecContact;
			CExecContact falseContact = GetOutput("On False") as CExecContact;

			CGenericNodeContactValue<int> inputA = GetInput("Input A") as CGenericNodeContactValue<int>;
			// A missing or wrongly typed input logs a warning and ends the update before the
			// output or either exec contact is touched.
			if (inputA == null)
			{
				CDralaviaDebug.LogWarning("CVSLCompare node is missing proper 'Input A'!");
				return;
			}
			
			CGenericNodeContactValue<int> inputB = GetInput("Input B") as CGenericNodeContactValue<int>;
			if (inputB == null)
			{
				CDralaviaDebug.LogWarning("CVSLCompare node is missing proper 'Input B'!");
				return;
			}
			
			//Find output contact to set true/false value to
			CGenericNodeContactValue<bool> outputValue = GetOutput("Value") as CGenericNodeContactValue<bool>;
			if (outputValue == null)
			{
				CDralaviaDebug.LogWarning("CVSLCompare node is missing proper 'Value'!");
				return;
			}
			
			//Based on comparation type, running the rigth comparation and set output contact's value
			bool result = false;
			// Example: A = 3 and B = 5 with Less gives true; with GreaterEqual it gives false.
			switch (OperatorType)
			{
			case CompareType.Equal:
				result = (inputA.Value == inputB.Value);
				break;
			case CompareType.NotEqual:
				result = (inputA.Value != inputB.Value);
				break;
			case CompareType.Greater:
				result = (inputA.Value > inputB.Value);
				break;
			case CompareType.GreaterEqual:
				result = (inputA.Value >= inputB.Value);
				break;
			case CompareType.Less:
				result = (inputA.Value < inputB.Value);
				break;
			case CompareType.LessEqual:
				result = (inputA.Value <= inputB.Value);
				break;
			}
			
			
			
			outputValue.Value = result;
			//Run true/false output contacts
			if (falseContact != null && trueContact != null)
			{
				// The branch fires only when both exec outputs exist, while the bool output is
				// written either way. Executing the chosen contact passes control on to the nodes
				// linked to it, unless executions are switched off.
				if (outputValue.Value == true)
				{
					trueContact.Execute();
				}
				else
				{
					falseContact.Execute();
				}
			}
		}
	}
}
