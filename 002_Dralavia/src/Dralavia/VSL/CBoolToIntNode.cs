/*
 * Converts the "Bool" input to an int on every Update and writes it to the "Int" output.
 */
using Dralavia.Xml;
using System;

namespace Dralavia.VSL
{
	/// <summary>
	/// Outputs 1 if bool is true and 0 if false
	/// </summary>
	[VSLNode("Bool To Int", "Math/")]
	[NodeInputContact("Bool", typeof(CBoolContact))]
	[NodeOutputContact("Int", typeof(CIntContact))]
	public class CBoolToIntNode : CVSLNode
	{
		public CBoolToIntNode()
		{
		}
		public override void Update()
		{
			base.Update();
			CGenericNodeContactValue<bool> boolContact = GetInput("Bool") as CGenericNodeContactValue<bool>;
			CGenericNodeContactValue<int> intContact = GetOutput("Int") as CGenericNodeContactValue<int>;
			// Example: true gives 1 and false gives 0.
			intContact.Value = (boolContact.Value == true) ? 1 : 0;
		}
	}
}
