/*
 * Reads, writes and adds to a shared float variable node: OnGet and every Update copy the variable
 * to the "Value" output, OnSet stores the "Value" input in the variable, and OnAdd adds the input
 * to it. After a set or add the output is updated at once, so downstream nodes see the new value
 * without waiting for the next Update.
 */
using Dralavia.Xml;
using System;

namespace Dralavia.VSL
{
	[VSLNode("Get-Set Float", "Variables/Float/", IsTriggerNode = true)]
	[NodeOutputContact("Value", typeof(CFloatContact))]
	[NodeInputContact("Value", typeof(CFloatContact))]
	public class CFloatGetSetVariableNode : CGetSetVariableNode
	{
		public CFloatGetSetVariableNode()
		{
		}
		protected override void OnGet()
		{
			CGenericNodeContactValue<float> outputContact = GetOutput("Value") as CGenericNodeContactValue<float>;
			CFloatVariableNode floatVarNode = Variable as CFloatVariableNode;
			outputContact.Value = floatVarNode.Value;
			base.OnGet();
		}
		
		public override void Update()
		{
			base.Update();
			CGenericNodeContactValue<float> outputContact = GetOutput("Value") as CGenericNodeContactValue<float>;
			CFloatVariableNode floatVarNode = Variable as CFloatVariableNode;
			outputContact.Value = floatVarNode.Value;
		}
		
		public override Type VariableType
		{
			get
			{
				return typeof(float);
			}
		}
		protected override void OnSet()
		{
			CGenericNodeContactValue<float> outputContact = GetOutput("Value") as CGenericNodeContactValue<float>;
			CGenericNodeContactValue<float> inputContact = GetInput("Value") as CGenericNodeContactValue<float>;
			CFloatVariableNode floatVarNode = Variable as CFloatVariableNode;
			// Pull the linked value into the input before it is stored, so a set uses the current
			// upstream value.
			inputContact.Update();
			floatVarNode.Value = inputContact.Value;
			outputContact.Value = floatVarNode.Value;
			base.OnSet();
		}

		protected override void OnAdd()
		{
			CGenericNodeContactValue<float> outputContact = GetOutput("Value") as CGenericNodeContactValue<float>;
			CGenericNodeContactValue<float> inputContact = GetInput("Value") as CGenericNodeContactValue<float>;
			CFloatVariableNode floatVarNode = Variable as CFloatVariableNode;
			inputContact.Update();
			// Example: a variable of 2.5 and an input of 1.5 leave 4.0 in both the variable and
			// the output.
			floatVarNode.Value += inputContact.Value;
			outputContact.Value = floatVarNode.Value;
			base.OnSet();
		}
	}
}
