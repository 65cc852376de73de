/*
 * Reads, writes and adds to a shared int variable node: OnGet and every Update copy the variable
 * to the "Value" output, OnSet stores the "Value" input in the variable, and OnAdd adds the input
 * to it. Variable is cast to CIntVariableNode, so it must reference an int variable.
 */
using Dralavia.Xml;
using System;

namespace Dralavia.VSL
{
	/// <summary>
	/// Node for setting and getting a int variable
	/// </summary>
	[VSLNode("Get-Set Int", "Variables/Int/", IsTriggerNode = true)]
	[NodeOutputContact("Value", typeof(CIntContact))]
	[NodeInputContact("Value", typeof(CIntContact))]
	public class CIntGetSetVariableNode : CGetSetVariableNode
	{
		public CIntGetSetVariableNode()
		{
		}
		protected override void OnGet()
		{
			CGenericNodeContactValue<int> outputContact = GetOutput("Value") as CGenericNodeContactValue<int>;
			CIntVariableNode intVarNode = Variable as CIntVariableNode;
			outputContact.Value = intVarNode.Value;
			base.OnGet();
		}
#region implemented abstract members of CGenericVariableContactNode
		public override Type VariableType
		{
			get
			{
				return typeof(int);
			}
		}
#endregion
		public override void Update()
		{
			base.Update ();
			CGenericNodeContactValue<int> outputContact = GetOutput("Value") as CGenericNodeContactValue<int>;
			CIntVariableNode intVarNode = Variable as CIntVariableNode;
			outputContact.Value = intVarNode.Value;
		}
		protected override void OnSet()
		{
			CGenericNodeContactValue<int> outputContact = GetOutput("Value") as CGenericNodeContactValue<int>;
			CGenericNodeContactValue<int> inputContact = GetInput("Value") as CGenericNodeContactValue<int>;
			CIntVariableNode intVarNode = Variable as CIntVariableNode;
			// Pull the linked value into the input first, so the set uses the current upstream
			// value.
			inputContact.Update();
			intVarNode.Value = inputContact.Value;
			outputContact.Value = intVarNode.Value;
			base.OnSet();
		}
		protected override void OnAdd()
		{
			CGenericNodeContactValue<int> outputContact = GetOutput("Value") as CGenericNodeContactValue<int>;
			CGenericNodeContactValue<int> inputContact = GetInput("Value") as CGenericNodeContactValue<int>;
			CIntVariableNode intVarNode = Variable as CIntVariableNode;
			inputContact.Update();
			// Example: 7 plus an input of -2 leaves 5 in the variable and on the output. Writing
			// through Value marks the container dirty whenever the sum differs.
			intVarNode.Value += inputContact.Value;
			outputContact.Value = intVarNode.Value;
			base.OnAdd();
		}
	}
}
