/*
 * Counts an int variable up, down or back to its initial value when the matching exec input fires,
 * then refreshes the "Value" output and fires the matching exec output. Initialize looks up the
 * exec contacts and attaches the handlers, so it must run before any of them can react; every
 * Update also copies the variable to "Value".
 */
using System;

namespace Dralavia.VSL
{
	[VSLNode("Int Counter", "Variables/Int/", IsTriggerNode = true)]
	[NodeInputContact("Get", typeof(CExecContact))]
	[NodeInputContact("Increment", typeof(CExecContact))]
	[NodeInputContact("Decrement", typeof(CExecContact))]
	[NodeInputContact("Reset", typeof(CExecContact))]
	
	[NodeOutputContact("Value", typeof(CIntContact))]
	[NodeOutputContact("OnIncrement", typeof(CExecContact))]
	[NodeOutputContact("OnDecrement", typeof(CExecContact))]
	[NodeOutputContact("OnReset", typeof(CExecContact))]
	public class CIntVariableCounterNode : CVariableModifierBaseNode
	{
		
		#region Input/Output handling
		private CExecContact m_InputIncrement;
		private CExecContact m_InputDecrement;
		private CExecContact m_InputReset;
		
		private CExecContact m_OutputIncrement;
		private CExecContact m_OutputDecrement;
		private CExecContact m_OutputReset;


		
		public CIntVariableCounterNode()
		{
		}
		//Grab references...
		public override void Initialize(int id, string name)
		{
			base.Initialize(id, name);
			m_InputIncrement = GetInput("Increment") as CExecContact;
			// The handler runs from the input contact's Execute, before that contact updates this
			// node.
			m_InputIncrement.OnExec += OnIncrement;
			m_InputDecrement = GetInput("Decrement") as CExecContact;
			m_InputDecrement.OnExec += OnDecrement;
			m_InputReset = GetInput("Reset") as CExecContact;
			m_InputReset.OnExec += OnReset;
			
			m_OutputIncrement= GetOutput("OnIncrement") as CExecContact;
			m_OutputDecrement = GetOutput("OnDecrement") as CExecContact;
			m_OutputReset = GetOutput("OnReset") as CExecContact;
		}
		#endregion
		private void SetOutputValue()
		{
			
			//Set output
			CGenericNodeContactValue<int> outputValueContact = GetOutput("Value") as CGenericNodeContactValue<int>;
			CIntVariableNode intVarNode = Variable as CIntVariableNode;
			outputValueContact.Value = intVarNode.Value;
		}
		#region increment/decrement logic
		/// <summary>
		/// Example: with initial value 3 and current value 5, Increment gives 6, Decrement then 5,
		/// and Reset 3.
		/// </summary>
		private void OnIncrement()
		{
			CIntVariableNode intVarNode = Variable as CIntVariableNode;
			intVarNode.Value += 1;
			SetOutputValue();
			// The output fires after the value is stored, so linked nodes read the new count.
			m_OutputIncrement.Execute();
		}
		private void OnDecrement()
		{
			CIntVariableNode intVarNode = Variable as CIntVariableNode;
			intVarNode.Value -= 1;
			SetOutputValue();
			m_OutputDecrement.Execute();
		}
		public override void Update ()
		{
			base.Update();
			SetOutputValue();
		}

		private void OnReset()
		{
			CIntVariableNode intVarNode = Variable as CIntVariableNode;
			// Reset goes through Value, so the container is marked dirty only if the count had
			// moved away from the initial value.
			intVarNode.Value = intVarNode.InitialValue;
			SetOutputValue();
			m_OutputReset.Execute();
		}
		#endregion
		public override Type VariableType
		{
			get
			{
				return typeof(int);
			}
		}
	}
	
	
}
