/*
 * Rounds the "Float" input to the nearest int on every Update and writes it to the "Int" output.
 */
using System.Reflection;
using Dralavia.Xml;
using UnityEngine;
namespace Dralavia.VSL
{
	[VSLNode("Float To Int", "Math/")]
	[ObfuscationAttribute(Feature = "renaming", ApplyToMembers = false)]
	[NodeOutputContact("Int", typeof(CIntContact))]
	[NodeInputContact("Float", typeof(CFloatContact))]
	public class CFloatToIntNode : CVSLNode
	{
		public CFloatToIntNode()
		{
		}
		
		public override void Update()
		{
			base.Update();
			CGenericNodeContactValue<float> floatContact = GetInput("Float") as CGenericNodeContactValue<float>;

			CGenericNodeContactValue<int> intContact = GetOutput("Int") as CGenericNodeContactValue<int>;
			// Halfway values go to the even integer: 2.5 gives 2, 3.5 gives 4, and 2.7 gives 3.
			intContact.Value = Mathf.RoundToInt(floatContact.Value);
		}
	}
}
