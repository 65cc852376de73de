/*
 * Keeps a boolean that the Set input makes true and the Reset input makes false, copies it onto
 * the Value output, and then fires the matching On Set or On Reset exec output. Initialize looks
 * up the output contacts once. Update copies Value to the output again, so a Value assigned from
 * outside still reaches the graph.
 */
using Dralavia.Xml;
using Dralavia.VSL;

namespace RailWorld
{
	[NodeInputContactAttribute("Set", typeof(CExecContact))]
	[VSLNodeAttribute("Flip Flop", "Logic/", IsTriggerNode = true)]
	[NodeOutputContactAttribute("On Set", typeof(CExecContact))]
	[NodeOutputContactAttribute("On Reset", typeof(CExecContact))]
	[NodeOutputContactAttribute("Value", typeof(CBoolContact))]
	[NodeInputContactAttribute("Reset", typeof(CExecContact))]
	public class CQuestFlipFlopNode : CVSLNode
	{
		private CExecContact setExecOut;
		private CExecContact resetExecOut;
		private CBoolContact valueContact; 

		public CQuestFlipFlopNode() : base()
		{
		}

		public bool Value { get; set;}

		public override void Update()
		{
			base.Update();
			(GetOutput("Value") as CBoolContact).Value = Value;
		}
	
		public override void Initialize(int id, string name)
		{
			base.Initialize(id, name);

			setExecOut = GetOutput("On Set") as CExecContact;
			resetExecOut = GetOutput("On Reset") as CExecContact;
			
			valueContact = GetOutput("Value") as CBoolContact;

			(GetInput("Set") as CExecContact).OnExec += delegate() {
				Value = true;
				// The output is written before the exec fires, so nodes run from On Set or On
				// Reset already read the new value.
				valueContact.Value = Value;
				setExecOut.Execute();
			};
			(GetInput("Reset") as CExecContact).OnExec += delegate() {
				Value = false;
				valueContact.Value = Value;
				resetExecOut.Execute();
			};
		}		
	}
}
