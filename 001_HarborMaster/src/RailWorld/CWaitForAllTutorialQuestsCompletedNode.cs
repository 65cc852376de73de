/*
 * Sets Completed and fires OnQuestComplete once no active tutorial quest remains apart from the
 * quest that owns this script. The first Update checks at once and otherwise subscribes to quest
 * removal, checking again on each removal. OnFinished unsubscribes.
 */
using Dralavia.VSL;
using Dralavia.Xml;
using RailWorld.VSL;

namespace RailWorld
{
	[VSLNodeAttribute("Wait for all Tutorial Quests Completed", "Quest/")]
	public class CWaitForAllTutorialQuestsCompletedNode : CVSLNode
	{
		[NodeOutputContactFieldAttribute("OnQuestComplete")]
		private CExecContact m_OutputOnQuestComplete;
		[NodeOutputContactFieldAttribute("Completed")]
		private CBoolContact m_OutputCompleted;
		
		private bool m_bListeningForEvents = false;

		public CWaitForAllTutorialQuestsCompletedNode() : base()
		{

		}

		public override void Update()
		{
			base.Update();

			// The flag lets only the first update of a wait check and subscribe.
			// TriggerOnQuestComplete clears it, so a later update begins a new wait.
			if (!m_bListeningForEvents)
			{
				m_bListeningForEvents = true;
                
                if (!IsAnyTutorialQuestActive())
                {
                    TriggerOnQuestComplete();
                }
                else
                {
				    CQuestManager.Instance.OnQuestRemoved += OnQuestRemoved;
                }
			}
		}

        public bool IsAnyTutorialQuestActive()
        {
            foreach (CQuest quest in CQuestManager.Instance.ActiveQuestsList)
            {
				if (quest == ((CRailWorldNodeContainer)ParentContainer).Quest)
				{
					// ignore when its our current quest, as we are sure it will be finished after the VSL has worked on this node
					continue;
				}

                if (CQuestManager.Instance.IsTutorialQuest(quest.uid))
                {
                    return true;
                }
            }

            return false;
        }

		public override void OnFinished()
		{
			base.OnFinished();
			
			if (CQuestManager.Instance != null)
			{
				CQuestManager.Instance.OnQuestRemoved -= OnQuestRemoved;
			}
		}

		private void OnQuestRemoved(CQuest _quest)
		{
            if (!IsAnyTutorialQuestActive())
            {
                TriggerOnQuestComplete();
            }
		}

		private void TriggerOnQuestComplete()
		{
			// Unsubscribing before firing means a quest removal caused by nodes run from
			// OnQuestComplete does not trigger this node again.
			CQuestManager.Instance.OnQuestRemoved -= OnQuestRemoved;
			m_bListeningForEvents = false;
            
			m_OutputCompleted.Value = true;

			m_OutputOnQuestComplete.Execute();
		}
	}
}
