/*
 * Converts the "Int" input to a float on every Update and writes it to the "Float" output.
 */
using System.Reflection;
using Dralavia.Xml;

namespace Dralavia.VSL
{
	[VSLNode("Int To Float", "Math/")]
	[ObfuscationAttribute(Feature = "renaming", ApplyToMembers = false)]
	[NodeInputContact("Int", typeof(CIntContact))]
	[NodeOutputContact("Float", typeof(CFloatContact))]
	public class CIntToFloatNode : CVSLNode
	{
		public CIntToFloatNode()
		{
		}
		
		public override void Update()
		{
			base.Update();
			CGenericNodeContactValue<int> intContact = GetInput("Int") as CGenericNodeContactValue<int>;
			
			CGenericNodeContactValue<float> floatContact = GetOutput("Float") as CGenericNodeContactValue<float>;
			// Ints larger than 2^24 in size may round: 16777217 becomes 16777216.
			floatContact.Value = (float)intContact.Value;
		}
	}
}
