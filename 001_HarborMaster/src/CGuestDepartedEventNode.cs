/*
 * Visual-scripting trigger node that fires when a guest leaves. In play mode Initialize subscribes
 * to the entity manager's guest-departed event, and OnFinished unsubscribes. Each departure whose
 * character passes the entity filter is queued as event data. ProcessEvent later copies that
 * event's spent budget and tipped reward to the node's two output contacts.
 */
using UnityEngine;
using Dralavia.VSL;

[VSLNode( "Guest Departed", "Events/", IsTriggerNode = true, CreateOutputExecutionNode = false )]
public class CGuestDepartedEventNode : CEntityEventNodeBase
{
	public class CGuestDepartedEventData : CEntityEventData
	{
		public int spentBudget;
		public CResourceTable tippedReward;
		
		public CGuestDepartedEventData( CEntityHuman _Character, int _spentBudget, CResourceTable _tippedReward )
			: base( _Character )
		{
			spentBudget = _spentBudget;
			tippedReward = _tippedReward;
		}
	}
	
	[NodeOutputContactField( "Spent Budget" )]
	private CIntContact m_OutputContactSpentBudget;
	[NodeOutputContactField( "Tipped Reward" )]
	private CResourceContact m_OutputContactTippedReward;
		
	public override void Initialize( int id, string name )
	{
		base.Initialize( id, name );
		
		// Outside play mode, for example while the node is set up in the editor, no subscription
		// is made, so OnGuestDeparted is never called.
		if ( Application.isPlaying )
		{
			CEntityManager.Instance.OnGuestDeparted += OnGuestDeparted;
		}
	}
	
	public override void OnFinished()
	{
		base.OnFinished();
		
		if ( CEntityManager.Instance != null )
		{
			CEntityManager.Instance.OnGuestDeparted -= OnGuestDeparted;
		}
	}

	private void OnGuestDeparted( CEntityHuman _character, int _spentBudget, CResourceTable _tippedReward )
	{
		if ( EntityMatchesFilter( _character ) )
		{
			CGuestDepartedEventData evt = new CGuestDepartedEventData( _character, _spentBudget, _tippedReward );
			AddEventData( evt );
		}
	}
	
	protected override void ProcessEvent( IEventData _evt )
	{
		base.ProcessEvent( _evt );
		CGuestDepartedEventData evtData = (CGuestDepartedEventData) _evt;
		
		m_OutputContactSpentBudget.Value		= evtData.spentBudget;
		m_OutputContactTippedReward.Value		= evtData.tippedReward;
	}
}
