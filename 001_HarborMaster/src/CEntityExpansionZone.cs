/*
 * Grid entity for an expansion zone that borrows its visual and grid position from the terrain
 * manager's expansion-zone info, looked up by the uid that FromDescription copies from the
 * description. The visual is activated and bound on creation, then unbound, hidden and released on
 * deinit. Serialize writes the uid plus either the destroyed flag or the description id.
 */
using UnityEngine;

public class CEntityExpansionZone : CEntityGridObject 
{
	protected static GameObject m_EntityRootObject;
	
	public CEntityExpansionZone() : base() 
	{
		m_bUseEntityGrid = false;
	}

	static CEntityExpansionZone() 
	{
	}

	public static GameObject EntityRootObject 
	{
		get 
		{
			return m_EntityRootObject;
		}
		set 
		{
			m_EntityRootObject = value;
		}
	}

	protected CEntityDescriptionExpansionZone Description 
	{
		get 
		{
			return (CEntityDescriptionExpansionZone)DescriptionContainer.ExpansionZoneDescription;
		}
	}

	public CVisualStationary VisualStationary 
	{
		get 
		{
			return m_Visual as CVisualStationary;
		}
	}

	public override void CreateVisualObject()
	{
		m_Visual = CTerrainManager.Instance.GetExpansionZoneInfo(uid).Visual;
		m_Visual.gameObject.SetActive(true);
		m_Visual.Entity = this;
	}

	protected override void OnInit()
	{
		// The position is set before base.OnInit so that base initialisation uses the zone's
		// terrain position.
		GridPosition = CTerrainManager.Instance.GetExpansionZoneInfo(uid).GridPosition;
		base.OnInit();
	}

	public override void OnDeInit()
	{
		if ( m_Visual != null )
		{
			m_Visual.RemoveOverheadElement("ExpandZone");
		}
		m_Visual.Entity = null;
		m_Visual.gameObject.SetActive(false);
		m_Visual = null;
		base.OnDeInit();
	}

	public override bool IsCurrentlySelectable()
	{
		return false;
	}

	public virtual CSerializedExpansionZone Serialize()
	{
		CSerializedExpansionZone serializedEntity = new CSerializedExpansionZone();
		serializedEntity.uid = uid;
		if ( IsDestroyed )
		{
			serializedEntity.destroyed = true;
		}
		else
		{
			serializedEntity.id = m_DescriptionContainer.Id;
		}
		return serializedEntity;
	}

	public virtual void OnDeSerialize(CSerializedExpansionZone _data)
	{
		// Only the dirty flag is cleared; nothing is read from _data.
		dirty = false;
	}
	
	public override void FromDescription(CEntityDescriptionContainer _Description)
	{
		base.FromDescription(_Description);
		uid = _Description.Description.m_Uid;
	}
}
