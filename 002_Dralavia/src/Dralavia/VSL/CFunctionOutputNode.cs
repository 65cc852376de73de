/*
 * Marker node whose input contacts a function node exposes as its own outputs.
 */
namespace Dralavia.VSL
{
	[VSLNode("Function Output", "Functions/", IsTriggerNode = true, CreateOutputExecutionNode = false)]
	public class CFunctionOutputNode: CVSLNode
	{
		public CFunctionOutputNode ()
		{
		}
	}
}
