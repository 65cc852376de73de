/*
 * Reads and writes a shared bool variable node from a graph: OnGet and every Update copy the
 * variable's value to the "Value" output, and OnSet pulls the "Value" input into the variable and
 * mirrors it to the output. Variable is cast to CBoolVariableNode, so it must reference a bool
 * variable for these methods to work.
 */
using Dralavia.Xml;
using System;

namespace Dralavia.VSL
{
	/// <summary>
	/// Node for getting and setting a bool variable.
	/// </summary>
	[NodeInputContact("Value", typeof(CBoolContact))]
	[NodeOutputContact("Value", typeof(CBoolContact))]
	[VSLNode("Get-Set Bool", "Variables/Bool/", IsTriggerNode = true)]
	public class CBoolGetSetVariableNode : CGetSetVariableNode
	{
		public CBoolGetSetVariableNode()
		{
		}
		protected override void OnGet()
		{
			CGenericNodeContactValue<bool> outputContact = GetOutput("Value") as CGenericNodeContactValue<bool>;
			CBoolVariableNode boolVarNode = Variable as CBoolVariableNode;
			outputContact.Value = boolVarNode.Value;
			base.OnGet();
		}
		public override void Update()
		{
			base.Update();
			CGenericNodeContactValue<bool> outputContact = GetOutput("Value") as CGenericNodeContactValue<bool>;
			CBoolVariableNode boolVarNode = Variable as CBoolVariableNode;
			outputContact.Value = boolVarNode.Value;
		}
		public override Type VariableType
		{
			get
			{
				return typeof(bool);
			}
		}
		protected override void OnSet()
		{
			CGenericNodeContactValue<bool> outputContact = GetOutput("Value") as CGenericNodeContactValue<bool>;
			CGenericNodeContactValue<bool> inputContact = GetInput("Value") as CGenericNodeContactValue<bool>;
			CBoolVariableNode boolVarNode = Variable as CBoolVariableNode;
			// Refresh the input from its link first so the variable receives the current upstream
			// value, not the one from the last update.
			inputContact.Update();
			boolVarNode.Value = inputContact.Value;
			outputContact.Value = boolVarNode.Value;
			base.OnSet();
		}
	}
}
