/*
 * A quest tutorial node that removes the tutorial-dialog buttons of its container's quest from the
 * current quest list. Without a Trigger input it removes them on every Update. With one, it
 * removes them once, on the first update where Trigger is true, and reports that through the
 * Triggered output.
 */
using System;
using Dralavia.VSL;
using RailWorld.VSL;

namespace HarborMaster
{
	[VSLNodeAttribute("Clear Quest Bar", "Tutorial/")]
	public class CClearTutorialDialogQuestListButtonNode : CQuestTutorialNode
	{
		private bool m_Triggered = false;

		public CClearTutorialDialogQuestListButtonNode()
			: base()
		{
		}

		public override void Update()
		{
			base.Update();

			var triggerInput = this.GetInput("Trigger") as CGenericNodeContactValue<Boolean>;
			var triggeredOutput = this.GetOutput("Triggered") as CGenericNodeContactValue<Boolean>;

			// Support Usage w/o Trigger Input
			if ((triggerInput == null) && (CGuiQuestList.CurrentInstance != null))
			{
				// The parent container is cast directly, so this node only works inside a
				// CRailWorldNodeContainer, and any other container throws.
				CQuest quest = ((CRailWorldNodeContainer)this.ParentContainer).Quest;
				CGuiQuestList.CurrentInstance.RemoveAllQuestListButtons(quest, EQuestListButtonType.TUTORIAL_DIALOG);
			}

			if (triggerInput != null)
			{

				// Handle Trigger & Output
				if (!m_Triggered && triggerInput != null && triggerInput.Value)
				{
					m_Triggered = true;

					if (CGuiQuestList.CurrentInstance != null)
					{
						CQuest quest = ((CRailWorldNodeContainer)this.ParentContainer).Quest;
						CGuiQuestList.CurrentInstance.RemoveAllQuestListButtons(quest, EQuestListButtonType.TUTORIAL_DIALOG);
					}
				}

				// Handle Output
				if (triggeredOutput != null
				    && triggeredOutput.Value == false)
				{
					// Written only while the output is still false, so once it reads true this
					// node never sets it back.
					triggeredOutput.Value = m_Triggered;
				}

			}
		}
	}
}
