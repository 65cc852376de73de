/*
 * A quest node that publishes the resource table held by its base class on the Resource Table
 * output on every update.
 */
using Dralavia.VSL;

namespace HarborMaster
{
	[VSLNodeAttribute("Create Resource Table", "Quest/")]
	[NodeOutputContactAttribute("Resource Table", typeof(CResourceContact))]
	public class CCreateResourceTableNode : CQuestDynamicResourcesNode
	{
		public CCreateResourceTableNode() : base()
		{
		}

		public override void Update()
		{
			base.Update();

			var outputResources = this.GetOutput("Resource Table") as CGenericNodeContactValue<CResourceTable>;
			if (outputResources != null)
			{
				outputResources.Value = this.ResourceTable;
			}
		}

		/// <summary>
		/// Left empty so the table is published exactly as the base class holds it.
		/// </summary>
		protected override void AdjustResources()
		{
			// nothing to do here
		}
	}
}
