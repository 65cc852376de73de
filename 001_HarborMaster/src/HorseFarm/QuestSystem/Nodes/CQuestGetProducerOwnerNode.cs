/*
 * Visual scripting node that on each Update reads a producer from its input and outputs the
 * producer's owner and the owner's uid. When there is no owner it outputs null and -1. When the
 * producer input or its value is null, both outputs keep their previous values.
 */
using Dralavia;
using Dralavia.VSL;

namespace HorseFarm.QuestSystem.Nodes
{
	[VSLNode("Get Producer Owner Node", "Quest/")]
	public class CQuestGetProducerOwnerNode : CVSLNode
	{
		public CQuestGetProducerOwnerNode()
		{
		}

		[NodeInputContactField("Producer")]
		private CProducerContact Producer;

		[NodeOutputContactField("Entity")]
		private CEntityContact Entity;

		[NodeOutputContactField("Entity UID")]
		private CIntContact EntityUID;

		// =============================================================================
		public override void Update ()
		{
			base.Update ();

			if (Producer != null && Producer.Value != null)
			{
				if (Producer.Value.Owner != null)
				{
					Entity.Value = Producer.Value.Owner;

					EntityUID.Value = Producer.Value.Owner.uid;
				}
				else
				{
					Entity.Value = null;
					EntityUID.Value = -1;
				}
			}
		}
	}
}
