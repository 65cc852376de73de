/*
 * Visual-scripting trigger that fires when the entity manager links two entities. While the game
 * runs it listens to OnEntityLinked and queues an event for each link whose source passes the
 * node's entity filter. Processing the event puts the linked target entity on the Building output.
 */
using UnityEngine;
using Dralavia.VSL;
 
[VSLNode("Character Linked", "Events/", IsTriggerNode = true, CreateOutputExecutionNode = false)]
public class CCharacterLinkedEventNode : CEntityEventNodeBase
{
	[NodeOutputContactField("Building")]
	private CEntityContact				m_OutputContactBuilding;
	
	
	
	
	public CCharacterLinkedEventNode():
        base()
	{	
	}
	
	public override void Initialize(int id, string name)
	{
		base.Initialize(id, name);
        // Outside play mode no handler is attached.
        if( Application.isPlaying )
		    CEntityManager.Instance.OnEntityLinked += OnEntityLinked;
	}
		
	public override void OnFinished()
	{
 		base.OnFinished();
        if (CEntityManager.Instance != null)
            CEntityManager.Instance.OnEntityLinked -= OnEntityLinked;
	}
	
	void OnEntityLinked(CEntity _src, CEntity _dst)
	{
        if (EntityMatchesFilter(_src))
		{
			CCharacterLinkedEventData evt = new CCharacterLinkedEventData( _src, _dst );
			
			AddEventData( evt );
		}		
	}
	
	protected override void ProcessEvent(CEventNodeBase.IEventData _evt)
	{
		base.ProcessEvent(_evt);		
		
		// The cast relies on this node queuing only CCharacterLinkedEventData.
		CCharacterLinkedEventData		 evt = (CCharacterLinkedEventData)_evt;

        m_OutputContactBuilding.Value = evt.Building;
	}
    
	// Event type
	public class CCharacterLinkedEventData :  CEntityEventNodeBase.CEntityEventData
	{       
		public CEntity Building;
		
		/// <summary>
		/// The character goes to the base event data; only the building is stored here.
		/// </summary>
		public CCharacterLinkedEventData(CEntity _Character, CEntity _Building) : base(_Character)
		{
            this.Building = _Building;
		}
	};
}
