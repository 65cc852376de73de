/*
 * Waits for the quest named by QuestId to end, then sets Completed and Successful and fires
 * OnQuestComplete. The first Update resolves the id. If the quest is already completed, it fires
 * at once and reports success. Otherwise it listens to OnQuestEnded until the matching quest ends
 * or the node finishes.
 */
using Dralavia.Xml;
using Dralavia.VSL;

namespace RailWorld
{
	[VSLNodeAttribute("Wait for Quest Completed", "Quest/")]
	public class CWaitForQuestCompletedNode : CVSLNode
	{
		[NodeInputContactFieldAttribute("QuestId")]
		private CStringContact m_InputQuestId;

		[NodeOutputContactFieldAttribute("OnQuestComplete")]
		private CExecContact m_OutputOnQuestComplete;		
		[NodeOutputContactFieldAttribute("Completed")]
		private CBoolContact m_OutputCompleted;
		[NodeOutputContactFieldAttribute("Successful")]
		private CBoolContact m_OutputSuccessful;
		
		private int m_questId;

		private bool m_bListeningForEvents = false;

		public CWaitForQuestCompletedNode() : base()
		{
		}

		public override void Update()
		{
			base.Update();

			if (!m_bListeningForEvents)
			{
				m_bListeningForEvents = true;
				CDralaviaDebug.Assert(!string.IsNullOrEmpty(m_InputQuestId.Value),"QuestId-Input for WaitForQuestCompletedNode must not be empty!");
					
				// The string id is resolved to the numeric uid once per wait and kept for
				// OnQuestEnded to compare.
				m_questId = CQuestManager.Instance.GetQuestId(m_InputQuestId.Value);

				if (CQuestManager.Instance.IsQuestCompleted(m_questId))
				{
					TriggerOnQuestComplete(true);
				}
				else
				{
					CQuestManager.Instance.OnQuestEnded += OnQuestEnded;
				}
			}
		}

		public override void OnFinished()
		{
			base.OnFinished();
		
			if (CQuestManager.Instance != null)
			{
				CQuestManager.Instance.OnQuestEnded -= OnQuestEnded;
			}
		}
		
		private void OnQuestEnded(CQuest _quest, bool _success)
		{
			// Endings of other quests are ignored; the success flag of the matching quest is
			// passed on as is.
			if (m_questId == _quest.uid)
			{
				TriggerOnQuestComplete(_success);
			}
		}

		private void TriggerOnQuestComplete(bool _success)
		{
			CQuestManager.Instance.OnQuestEnded -= OnQuestEnded;
			m_bListeningForEvents = false;
			
			m_OutputCompleted.Value = true;
			m_OutputSuccessful.Value = _success;

			m_OutputOnQuestComplete.Execute();
		}
	}
}
