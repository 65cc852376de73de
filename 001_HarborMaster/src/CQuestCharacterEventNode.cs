/*
 * Turns entity link events from the entity manager into a queue of character events that a visual
 * script consumes one per update. Initialize subscribes to OnEntityLinked only when a manager
 * exists and FilterEvent is already Linked at that moment; OnFinished removes the handler. Each
 * source character that passes the id and type filters is queued, and the node asks its container
 * for an update. Update takes the oldest event, writes the character's ids and entity to the
 * outputs and fires OnEvent. The filter settings round-trip through XML attributes.
 */
using UnityEngine;
using System.Collections.Generic;

using EnumExtensions;
using VSL = Dralavia.VSL;

[VSL.VSLNode("Character Event", "Events/", IsTriggerNode = true, CreateOutputExecutionNode = false)]
[VSL.NodeOutputContact("Entity ID", typeof(VSL.CIntContact))]
[VSL.NodeOutputContact("Entity", typeof(CEntityContact))]
[VSL.NodeOutputContact("OnEvent", typeof(VSL.CExecContact))]
[VSL.NodeOutputContact("Entity UID", typeof(VSL.CIntContact))]
public class CQuestCharacterEventNode: VSL.CVSLNode
{	
	public HorseFarm.ECharacterEvent FilterEvent;
    public bool FilterIdEnabled = false;
	public int FilterId = 0;
	public string FilterTypeName = typeof(CEntityCharacter).Name;
	
	/// <summary>
	/// FIFO of pending events: OnEntityLinked appends at the end and Update removes index 0, so
	/// events leave in arrival order.
	/// </summary>
	List<HorseFarm.CCharacterEventData> m_EventData = new List<HorseFarm.CCharacterEventData>();
	
	public override void Initialize (int id, string name)
	{
		base.Initialize (id, name);
		if(CEntityManager.Instance != null)
		{
			if(FilterEvent == HorseFarm.ECharacterEvent.Linked)
			{
				CEntityManager.Instance.OnEntityLinked += OnEntityLinked;
			}
		}
		
	}
	
	public override void OnVSLStarted (bool _isNew)
	{
		base.OnVSLStarted (_isNew);
		// With nothing queued yet, the requested Update writes -1 to both id outputs.
		ParentContainer.NotifyNodeNeedsUpdate(this);
	}
	
	public override void  OnFinished ()
	{
		base.OnFinished ();
		
		if(CEntityManager.Instance != null)
		{
			// Removing a handler that was never added is a no-op for C# events, so this runs
			// whatever FilterEvent was.
			CEntityManager.Instance.OnEntityLinked -= OnEntityLinked;
		}
	}
	
	void OnEntityLinked(CEntity _src, CEntity _dst)
	{
		// Only the source of the link is tested; the destination entity is ignored.
		if(_src is CEntityCharacter == true)
		{
			var character = _src as CEntityCharacter;
			if(CharacterMatchesFilter(character) == true)
			{
				var data = new HorseFarm.CCharacterEventData(HorseFarm.ECharacterEvent.Linked, character);
				m_EventData.Add(data);
				ParentContainer.NotifyNodeNeedsUpdate(this);
			}
		}
	}
	
	bool CharacterMatchesFilter(CEntityCharacter _entity)
	{
		if(FilterIdEnabled == true)
		{
			if(_entity.EntityId != FilterId)
			{
				return false;
			}
		}
		
		// This compares the exact runtime type name, so with the default "CEntityCharacter" an
		// instance of a subclass with another name does not match.
		if(_entity.GetType().Name != FilterTypeName)
		{
			return false;
		}
		
		return true;
	}
	
	public override void Update ()
	{
		base.Update();
		
		var outEnt = GetOutput("Entity") as CEntityContact;
		var outId = GetOutput("Entity ID") as CGenericNodeContactValue<int>;
        var outUid = GetOutput("Entity UID") as CGenericNodeContactValue<int>;
		var outExe = GetOutput("OnEvent") as VSL.CExecContact;
		
        
		if(m_EventData.Count > 0)
		{
			var data = m_EventData[0];
			m_EventData.RemoveAt(0);
			
			// Each Update emits a single event, so re-notifying keeps draining the queue: three
			// queued links take three updates.
			if(m_EventData.Count > 0)
			{
				ParentContainer.NotifyNodeNeedsUpdate(this);
			}
			
			// The ID output takes the description container's Id, while the UID output takes the
			// entity's uid.
			outId.Value = data.Character.DescriptionContainer.Id;
            outUid.Value = data.Character.uid;
			if(outEnt != null)
			{
				outEnt.Value = data.Character;
			}
			outExe.Execute();
		}
        else
        {
            // With an empty queue OnEvent does not fire, and the Entity output keeps its last
            // value.
            outId.Value = -1;
            outUid.Value = -1;
        }
	}
	
	public override void DeSerialize (Dralavia.Xml.XmlNode myNode)
	{
		base.DeSerialize (myNode);
		
		string event_type;
		if(Dralavia.Xml.XmlHelper.ParseString(myNode, "EventType", out event_type) == true)
		{
			// Attributes that are absent leave the field at its current value.
			FilterEvent = event_type.ToEnum<HorseFarm.ECharacterEvent>();
		}
		
		string typename;
		if(Dralavia.Xml.XmlHelper.ParseString(myNode, "TypeName", out typename) == true)
		{
			FilterTypeName = typename;
		}
		
        bool filterbyid;
		if(Dralavia.Xml.XmlHelper.ParseBool(myNode, "FilterById", out filterbyid) == true)
		{
			FilterIdEnabled = filterbyid;
		}
		
		int id;
		if(Dralavia.Xml.XmlHelper.ParseInt(myNode, "EntityId", out id) == true)
		{
			FilterId = id;
		}
	}
	
	public override void Serialize (Dralavia.Xml.XmlNode myNode, Dictionary<CNodeContact, Dralavia.Xml.XmlElement> serializedContacts, bool useReflection)
	{
		base.Serialize (myNode, serializedContacts, useReflection);
		
		// The attribute names here match those read back in DeSerialize.
		Dralavia.Xml.XmlHelper.AddAttribute(myNode, "EventType", FilterEvent.ToString());
		Dralavia.Xml.XmlHelper.AddAttribute(myNode, "TypeName", FilterTypeName);
		Dralavia.Xml.XmlHelper.AddAttribute(myNode, "FilterById", FilterIdEnabled.ToString());
		Dralavia.Xml.XmlHelper.AddAttribute(myNode, "EntityId", FilterId.ToString());
	}
	
}
