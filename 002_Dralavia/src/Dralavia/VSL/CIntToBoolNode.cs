/*
 * Turns the "Int" input into a bool on every Update, true only for values above zero.
 */
using Dralavia.Xml;
using System;

namespace Dralavia.VSL
{
	/// <summary>
	/// Outputs true if input value is larger than 0, otherwise false
	/// </summary>
	[VSLNode("Int To Bool", "Math/")]
	[NodeInputContact("Int", typeof(CIntContact))]
	[NodeOutputContact("Bool", typeof(CBoolContact))]
	public class CIntToBoolNode : CVSLNode
	{
		public CIntToBoolNode()
		{
		}

		public override void Update()
		{
			base.Update();
			CGenericNodeContactValue<int> intContact = GetInput("Int") as CGenericNodeContactValue<int>;
			CGenericNodeContactValue<bool> boolContact = GetOutput("Bool") as CGenericNodeContactValue<bool>;
			// Zero and negatives give false: 3 gives true, while 0 and -3 give false.
			boolContact.Value = (intContact.Value > 0) ? true : false;
		}
	}
}
