/*
 * Visual scripting trigger node for exhibition starts. At runtime it subscribes to the manager's
 * start event and queues each event through AddEventData. ProcessEvent then writes the event's
 * link to the ExhibitionLink output, and OnFinished unsubscribes while the manager still exists.
 */
using HorseFarm.Exhibitions;
using UnityEngine;
using Dralavia.VSL;

[VSLNode("Exhibition Started", "Events/", IsTriggerNode = true, CreateOutputExecutionNode = false)]
public class CExhibitionStartedEventNode :
	CEventNodeBase
{
	[NodeOutputContactField("ExhibitionLink")]
	CExhibitionLinkContact m_OutputExhibitionLink;

	public CExhibitionStartedEventNode()
		: base()
	{

	}

	public override void Initialize(int id, string name)
	{
		base.Initialize(id, name);
		// Outside play mode no subscription is made, so editor instances never receive events.
		if (Application.isPlaying)
		{
			CExhibitionManager.Instance.DelegateExhibitionStarted += OnExhibitionStarted;
		}
	}

	public override void OnFinished()
	{
		base.OnFinished();

		if (CExhibitionManager.Instance != null)
		{
			CExhibitionManager.Instance.DelegateExhibitionStarted -= OnExhibitionStarted;
		}
	}

	private void OnExhibitionStarted(CExhibitionStartedEventData _evtData)
	{
		AddEventData(_evtData);
	}

	protected override void ProcessEvent(CEventNodeBase.IEventData _evt)
	{
		CExhibitionStartedEventData data = (CExhibitionStartedEventData)_evt;

		m_OutputExhibitionLink.Value = data.ExhibLink;
	}
}
