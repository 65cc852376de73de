/*
 * Marker node whose output contacts a function node exposes as its own inputs.
 */
namespace Dralavia.VSL
{
	[VSLNode("Function Input", "Functions/", IsTriggerNode = true, CreateOutputExecutionNode = false)]
	public class CFunctionInputNode: CVSLNode
	{
		public CFunctionInputNode ()
		{
		}
	}
}
