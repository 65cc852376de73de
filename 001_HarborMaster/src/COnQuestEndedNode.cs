/*
 * Visual-script trigger node that exposes the id, prefab name and success of each finished quest.
 * At runtime it subscribes to CQuestManager.OnQuestEnded when initialized and unsubscribes in
 * OnFinished. Each callback queues a COnQuestEndedEventData, which ProcessEvent later copies into
 * the three outputs.
 */
using Dralavia.VSL;
using UnityEngine;

public class COnQuestEndedEventData: CEventNodeBase.IEventData
{
	public string questPrefabName;
	public int questId;
	public bool bSuccessful;
}

// Event fired when onoe of the quests has ended.
// This will post-process by reading the flags from the quest after it is already destroyed, and will fire later on.
[VSLNode("On Quest Ended", "Events/", IsTriggerNode = true, CreateOutputExecutionNode = false)]
public class COnQuestEndedNode: CEventNodeBase
{
	[NodeOutputContactField("Successful")]
	private CBoolContact m_OutputSuccessful;

	[NodeOutputContactField("Quest Id")]
	private CIntContact m_OutputQuestId;

	[NodeOutputContactField("Quest Prefab Name")]
	private CStringContact m_OutputPrefabName;

	public override void Initialize(int id, string name)
	{
		base.Initialize(id, name);

		// Subscribes only in play mode, so initializing in the editor leaves CQuestManager alone.
		if (Application.isPlaying)
		{
			CQuestManager.Instance.OnQuestEnded += OnQuestEnded;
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

	private void OnQuestEnded(CQuest _quest, bool _successful)
	{
		COnQuestEndedEventData evt = new COnQuestEndedEventData();
		// The values are copied into the event data at once; success comes from the quest's
		// IsSuccessfull, not from the _successful argument.
		evt.questId = _quest.uid;
		evt.questPrefabName = _quest.name;
		evt.bSuccessful = _quest.IsSuccessfull;
		AddEventData(evt);
	}

	protected override void ProcessEvent(CEventNodeBase.IEventData _evt)
	{
		COnQuestEndedEventData evt = (COnQuestEndedEventData)_evt;
		m_OutputPrefabName.Value = evt.questPrefabName;
		m_OutputQuestId.Value = evt.questId;
		m_OutputSuccessful.Value = evt.bSuccessful;
	}

}
