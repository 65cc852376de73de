/*
 * Loop node that resolves FilterTypeName to a type and fires Loop for matching entities, with each
 * one placed on the Entity output. An optional id filter and a stop-after-first mode narrow the
 * run. All four settings round-trip through XML attributes.
 */
using UnityEngine;

using Dralavia.Xml;
using Dralavia.VSL;
using VSL = Dralavia.VSL;

[VSL.VSLNode("For Each Entity", "Quest/")]
public class CQuestForeachEntityNode : VSL.CVSLNode
{	
	[VSL.NodeOutputContactField("Entity")]
	CEntityContact m_EntityContact;
	
	[VSL.NodeOutputContactField("Loop")]
	VSL.CExecContact m_LoopContact;

	public bool StopAfterFirstFound = false;
    public bool FilterIdEnabled = false;
	
	public int FilterId = 0;
	
    public string FilterTypeName = typeof(CEntityGridObject).Name;
	
	public override void Update ()
	{
		base.Update();
		
		// The one-argument Type.GetType returns null for a name it cannot resolve, such as a type
		// outside the calling assembly given without its assembly name.
		var type = System.Type.GetType(FilterTypeName);
		if(StopAfterFirstFound)
		{
			// Handles at most one entity of the type; with the id filter on, the first matching entity is used.
			if(FilterIdEnabled)
			{
				// The found flag stops later id matches from firing, but the iteration still
				// visits the remaining entities.
				bool found = false;
				CEntityManager.Instance.ForEachEntityOfType(type, entity =>
				{
					if(!found && entity.EntityId == FilterId)
					{
						found = true;
						ForEachStationary(entity);
					}
				});
			}else
			{
				CEntityManager.Instance.ForOneEntityOfType(type, ForEachStationary);
			}
		}else
		{
			CEntityManager.Instance.ForEachEntityOfType(type, ForEachStationary);
		}
	}
	
	void ForEachStationary(CEntity entity)
	{
		// Applies the id filter on the paths that do not check ids beforehand. On the stop-first
		// id path the check already holds.
		if(FilterIdEnabled == false || entity.EntityId == FilterId)
		{
			m_EntityContact.Value = entity;
			m_LoopContact.Execute();
		}
	}
	
	public override void DeSerialize (Dralavia.Xml.XmlNode myNode)
	{
		base.DeSerialize (myNode);
		
		string typename;
		if(XmlHelper.ParseString(myNode, "TypeName", out typename))
		{
			FilterTypeName = typename;
		}
		
		bool filterbyid;
		if(XmlHelper.ParseBool(myNode, "FilterById", out filterbyid))
		{
			FilterIdEnabled = filterbyid;
		}
		
		int id;
		if(XmlHelper.ParseInt(myNode, "EntityId", out id))
		{
			FilterId = id;
		}
		
		// Reuses the filterbyid variable to read the StopAfterFirst attribute.
		if(XmlHelper.ParseBool(myNode, "StopAfterFirst", out filterbyid))
		{
			StopAfterFirstFound = filterbyid;
		}
	}
	
	public override void Serialize (Dralavia.Xml.XmlNode myNode, System.Collections.Generic.Dictionary<CNodeContact, Dralavia.Xml.XmlElement> serializedContacts, bool useReflection)
	{
		base.Serialize (myNode, serializedContacts, useReflection);
		
		XmlHelper.AddAttribute(myNode, "TypeName", FilterTypeName);
		XmlHelper.AddAttribute(myNode, "FilterById", FilterIdEnabled.ToString());
		XmlHelper.AddAttribute(myNode, "EntityId", FilterId.ToString());
		XmlHelper.AddAttribute(myNode, "StopAfterFirst", StopAfterFirstFound.ToString());
	}
	
}
