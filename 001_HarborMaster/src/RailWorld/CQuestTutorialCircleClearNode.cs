/*
 * Starts fading out the shared tutorial circle over the Time input's seconds. It also clears the
 * circle's position provider, so a node no longer moves the circle.
 */
using Dralavia.VSL;
using Dralavia.Xml;
using UnityEngine;

namespace RailWorld
{
	[VSLNodeAttribute("Clear Tutorial Circle", "Tutorial/")]
	[NodeInputContactAttribute("Time", typeof(CFloatContact))]
	public class CQuestTutorialCircleClearNode : CVSLNode
	{
		public CQuestTutorialCircleClearNode() : base()
		{
		}

		public override void Update()
		{
			base.Update ();

            CFloatContact timeInput = GetInput("Time") as CFloatContact;
			CTutorialCircleBehaviour.Instance.FadeOutCircle(timeInput.Value);
            CTutorialCircleBehaviour.Instance.Provider = null;
		}
	}
}
