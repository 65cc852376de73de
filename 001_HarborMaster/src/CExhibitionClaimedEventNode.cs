/*
 * Visual scripting trigger node that fires when an exhibition is claimed and exposes the
 * exhibition link, the win flag, the reward and the optional-reward flag as outputs. The claim
 * handler passes each event's data to the base event handling, and ProcessEvent copies it to the
 * output contacts.
 */
using HorseFarm.Exhibitions;

using Dralavia;
using Dralavia.VSL;

using UnityEngine;

[VSLNode("Exhibition Claimed", "Events/", IsTriggerNode = true, CreateOutputExecutionNode = false)]
public class CExhibitionClaimedEventNode : CEventNodeBase
{
    [NodeOutputContactField("ExhibitionLink")]
    private CExhibitionLinkContact m_OutputExhibitionLink;

    [NodeOutputContactField("Won")]
    private CBoolContact m_OutputWon;

    [NodeOutputContactField("Reward")]
    private CResourceContact m_OutputReward;

    [NodeOutputContactField("Optional Reward Gained")]
    private CBoolContact m_OutputOptionalRewardGained;

    public override void Initialize(int id, string name)
    {
        base.Initialize(id, name);

        // Subscribes only at play time, so graphs initialized in the editor don't hook the
        // manager.
        if (Application.isPlaying)
        {
            CExhibitionManager.Instance.DelegateExhibitionClaimed += OnExhibitionClaimed;
        }
    }

    public override void OnFinished()
    {
        base.OnFinished();

        // Unsubscribing is skipped when the manager instance is null.
        if (CExhibitionManager.Instance != null)
        {
            CExhibitionManager.Instance.DelegateExhibitionClaimed -= OnExhibitionClaimed;
        }
    }

    private void OnExhibitionClaimed(CExhibitionClaimedEventData _evtData)
    {
        AddEventData(_evtData);
    }

    protected override void ProcessEvent(CEventNodeBase.IEventData _evt)
    {
        // Only CExhibitionClaimedEventData is expected here; any other data type would fail the
        // cast.
        CExhibitionClaimedEventData evtData = (CExhibitionClaimedEventData)_evt;
        m_OutputExhibitionLink.Value = evtData.ExhibLink;
        m_OutputWon.Value = evtData.bWon;
        m_OutputOptionalRewardGained.Value = evtData.bOptionalRewardGained;
        m_OutputReward.Value = evtData.Reward;
    }
}
