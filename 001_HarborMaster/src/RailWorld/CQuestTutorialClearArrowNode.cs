/*
 * Hides the tutorial arrow named by the Pointer Name input and clears its target. OnCreation gives
 * that input the default "TutorialArrow", so a new node addresses that arrow unless the name is
 * changed.
 */
using Dralavia.VSL;
using Dralavia.Xml;
using UnityEngine;

namespace RailWorld
{
	[VSLNodeAttribute("Clear Arrow", "Tutorial/")]
	[NodeInputContactAttribute("Pointer Name", typeof(CStringContact))]
	public class CQuestTutorialClearArrowNode : CVSLNode
	{
		public CQuestTutorialClearArrowNode() : base()
		{
		}

		public override void OnCreation()
		{
			base.OnCreation ();

			(GetInput("Pointer Name") as CStringContact).DefaultValue = "TutorialArrow";
		}

		public override void Update()
		{
			base.Update ();

			CCMonoBehaviour.CTutorialArrowBehaviour arrow = CTutorialGUI.Instance.GetTutorialArrow((GetInput("Pointer Name") as CStringContact).Value);
			arrow.UpdateArrowVisibility(false);
			arrow.ArrowTarget = null;
		}
	}
}
