/*
 * Base for visual-script event nodes that react to entity events. An event carries its entity in
 * CEntityEventData, and ProcessEvent copies the description id, the uid and the entity itself to
 * the three output contacts. EntityMatchesFilter lets subclasses drop entities by exact entity id,
 * by registered type, or by both. The filter settings round-trip through the XML attributes
 * FilterByType, TypeName, FilterById and EntityId.
 */
using System;
using System.Collections.Generic;
using Dralavia;
using Dralavia.Xml;
using Dralavia.VSL;

public abstract class CEntityEventNodeBase : CEventNodeBase
{
	#region Nested classes
	public class CEntityEventData : IEventData
	{
		public CEntity Entity = null;

		public CEntityEventData(CEntity _entity)
		{
			Entity = _entity;
		}
	}
	#endregion
	
	[NodeOutputContactFieldAttribute("Entity ID")]
	protected CIntContact m_OutputContactEntityId;

	[NodeOutputContactFieldAttribute("Entity UID")]
	protected CIntContact m_OutputContactEntityUID;
	
	[NodeOutputContactFieldAttribute("Entity")]
	protected CEntityContact m_OutputContactEntity;
	
	public bool FilterTypeNameEnabled = false;
	public bool FilterIdEnabled = false;
	public int FilterId = 0;
	public Type FilterType = null;
	/// <summary>
	/// By default, enabling the type filter matches CEntityGridObject and its subclasses.
	/// </summary>
	public string FilterTypeName = typeof(CEntityGridObject).Name;
	
	protected CEntityEventNodeBase() {}

	public override void OnVSLStarted(bool _isNew)
	{
		base.OnVSLStarted(_isNew);
	}
	
	protected bool EntityMatchesFilter(CEntity _entity)
	{
		if ( FilterIdEnabled )
		{
			if ( _entity.EntityId != FilterId )
			{
				return false;
			}
		}
		if ( FilterTypeNameEnabled )
		{
			// The type is resolved once from the name via its checksum id and then cached. A later
			// change to FilterTypeName has no effect unless FilterType is set back to null.
			if ( FilterType == null )
			{
				FilterType = CEntityFactory.Instance.GetRegisteredType(CEntityFactory.GetTypeId(FilterTypeName));
			}
			
			Type entityType = CEntityFactory.Instance.GetRegisteredType(_entity.typeId);
			// An exact type or any subclass passes. When both filters are enabled, both must pass.
			if ( entityType.Equals( FilterType ) == false &&
				entityType.IsSubclassOf(FilterType) == false )
			{
				return false;
			}
		}
		return true;
	}

	protected override void ProcessEvent(IEventData _evt)
	{
		// The cast requires every event to be a CEntityEventData; any other IEventData throws
		// InvalidCastException.
		CEntityEventData eventdata = (CEntityEventData)_evt;
		m_OutputContactEntityId.Value = eventdata.Entity.DescriptionContainer.Id;
		m_OutputContactEntityUID.Value = eventdata.Entity.uid;
		m_OutputContactEntity.Value = eventdata.Entity;
	}

	public override void DeSerialize(XmlNode myNode)
	{
		base.DeSerialize(myNode);

		string txt;
		bool set;
		// A missing attribute leaves the current value, so the defaults survive partial XML.
		if (XmlHelper.ParseBool(myNode, "FilterByType", out set))
		{
			FilterTypeNameEnabled = set;
		}
		if (XmlHelper.ParseString(myNode, "TypeName", out txt))
		{
			FilterTypeName = txt;
		}
		
		if (XmlHelper.ParseBool(myNode, "FilterById", out set))
		{
			FilterIdEnabled = set;
		}

		int i;
		if (XmlHelper.ParseInt(myNode, "EntityId", out i))
		{
			FilterId = i;
		}
	}

	public override void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
	{
		base.Serialize(myNode, serializedContacts, useReflection);

		XmlHelper.AddAttribute(myNode, "FilterByType", FilterTypeNameEnabled.ToString());
		XmlHelper.AddAttribute(myNode, "TypeName", FilterTypeName);
		XmlHelper.AddAttribute(myNode, "FilterById", FilterIdEnabled.ToString());
		XmlHelper.AddAttribute(myNode, "EntityId", FilterId.ToString());
	}

}
