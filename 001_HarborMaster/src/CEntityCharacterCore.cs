/*
 * Shared behaviour for characters placed on the grid. CreateVisualObject builds the character's
 * visual from its description's prefab, and a grid mover then drives movement on each update. The
 * class saves and restores position, level, link and way state. A restored way delay is held in
 * m_fTmpDataWayMover by OnDeSerialize and applied only when CreateVisualObject creates the mover,
 * so deserialization has to come before visual creation. Click and drag handlers enlarge the
 * visual and let it follow the pointer, then restore it on release, reset the wish GUI mode and
 * pass the drop target to ProcessDropOn. Subclasses fill in slot types, idle animations, drop
 * handling and offline progress through empty virtual hooks.
 */
using System;
using System.Collections.Generic;
using Dralavia;

using UnityEngine;

[System.Reflection.Obfuscation(Exclude = true)]
public abstract class CEntityCharacterCore : CEntityGridObject
{
	/// <summary>
	/// Set by PostInit. Until it is true, OnUpdate runs only the base update and neither moves the
	/// dragged visual nor ticks the mover.
	/// </summary>
	protected bool m_bIsInitialized;
	/// <summary>
	/// Set only at the end of OnPostDeserializedGameDone, after the subclass hook has run.
	/// </summary>
	protected bool m_bIsDeserializeDone;
	private bool m_bIsDragging;
	/// <summary>
	/// m_vBackupPos and m_vBackupScale hold the visual's transform from drag start and are put back
	/// at drag end. m_vDragPos is the position the visual follows while dragging, supplied through
	/// SetDragPos.
	/// </summary>
	private Vector3 m_vBackupPos = Vector3.zero;	
	private Vector3 m_vBackupScale = Vector3.one;
	private Vector3 m_vDragPos = Vector3.zero;

	protected CEntityStationary m_TempBuildingDrop;

	protected COverheadElement m_OverheadElement;

	public CEntityCharacterCore()
		: base()
	{
		// New characters start dirty. OnDeSerialize clears the flag, so only characters loaded
		// from save data start clean.
		dirty = true;
	}

	public CVisualCharacter TmpLinkedNonSaveGameChar 
	{
		get { return m_TmpLinkedNonSaveGameChar; }
		set { m_TmpLinkedNonSaveGameChar = value; }
	}
	private CVisualCharacter m_TmpLinkedNonSaveGameChar = null;

	static CEntityCharacterCore()
	{
	}

	public static GameObject EntityRootObject
	{
		get { return CEntityCharacterCore.m_EntityRootObject; }
		set { CEntityCharacterCore.m_EntityRootObject = value; }
	}
	/// <summary>
	/// Shared by every character. CreateVisualObject and ResetHirarchyToBaseCharacter parent
	/// visuals under it, so it must be assigned before any visual is created.
	/// </summary>
	protected static GameObject m_EntityRootObject = null;

#region Serialization / Deserialization
	public override void PostInit()
	{
		base.PostInit();
		m_bIsInitialized = true;
	}

	public override void OnPostDeserializedGameDone()
	{
		base.OnPostDeserializedGameDone();
		// The subclass hook runs before m_bIsDeserializeDone is set, so subclasses still see the
		// flag as false during their own post-load work.
		OnPostDeserializedGameDoneChilds();

		m_bIsDeserializeDone = true;
	}

	public virtual void OnPostDeserializedGameDoneChilds()
	{

	}
#endregion

	public CVisualCharacter VisualCharacter
	{
		// Uses an as cast, so it returns null when the current visual is not a CVisualCharacter.
		get { return m_Visual as CVisualCharacter; }
		set { m_Visual = value; }
	}
	
	public CCharacterGridMover GridMover { get { return m_GridMover; } }
	protected CCharacterGridMover m_GridMover;

	public override void FromDescription(CEntityDescriptionContainer _Description)
	{
		base.FromDescription(_Description);
	}

	public virtual string GetLoadedPrefabName()
	{
		return m_DescriptionContainer.CharacterDescription.m_PrefabName;
	}

	public override void CreateVisualObject()
	{
		CEntityDescriptionCharacter desc = m_DescriptionContainer.CharacterDescription;
		CDralaviaDebug.Assert(desc != null, "entity description is not a Character description");

		CVisual visualObject = null;

		visualObject = CEntityFactory.Instance.CreateCharacterVisual(desc.m_PrefabName);

        visualObject.Entity = this;
        // With worldPositionStays false, the prefab keeps its local transform relative to the
        // shared root.
        visualObject.transform.SetParent(EntityRootObject.transform, false);

		VisualCharacter = (CVisualCharacter)visualObject;

		// The idle set plays before m_GridMover is created, so an override of PlayDefaultIdleSet
		// cannot use the mover here.
		PlayDefaultIdleSet();

		m_GridMover = new CCharacterGridMover(VisualCharacter);
		m_GridMover.delegateStateChanged += OnGridMoverStateChanged;

		// A positive value means OnDeSerialize restored an enabled way. Example: a saved delay of
		// 3.5 starts the way with DelayTime 3.5, and the value is reset to -1 so a later rebuild
		// does not restart it. A saved delay of 0 is not positive, so the way is stopped.
		if(m_fTmpDataWayMover > 0)
		{			
			m_GridMover.DelayTime = m_fTmpDataWayMover;
			m_GridMover.StartWay();            
			m_fTmpDataWayMover = -1;
		}
		else
		{
			m_GridMover.StopWay();
		}
	}

	/// <summary>
	/// -1 means no way is pending. OnDeSerialize writes it and CreateVisualObject consumes it.
	/// </summary>
	protected float m_fTmpDataWayMover = -1f;

	protected override void OnInit()
	{
		base.OnInit();

		SGridPos gridPos = GridPosition;
		// With an invalid grid position, the visual keeps its current world position.
		if (gridPos.IsValid())
		{
			VisualCharacter.GridPosition = GridPosition;

			VisualCharacter.transform.position = CTerrain.TileMap.GetTileCenterPosition(GridPosition.x, GridPosition.y);
		}
	}

	public override CSerializedEntity Serialize()
	{
		CSerializedCharacter data = new CSerializedCharacter();
		data.uid = uid;

		// A destroyed character saves only its uid and the destroyed flag. Description id,
		// position, level and link stay at their defaults.
		if (IsDestroyed)
		{
			data.destroyed = true;	
		}
		else
		{
			data.id = m_DescriptionContainer.Id;

			data.gridPos = GridPosition;
			data.iLevel = m_iEntityLevel;
			data.linkedToUid = m_iEntityLinkUID;

			// Way data is written only while the way is enabled. A stopped mover therefore reloads
			// with m_fTmpDataWayMover at -1, and CreateVisualObject calls StopWay.
			if (m_GridMover != null && m_GridMover.IsWayEnabled)
			{
				data.bWayEnabled = true;
				data.fWayDelayTime = m_GridMover.DelayTime;               
			}
		}

		return data;
	}

	public virtual void OnDeSerialize(CSerializedCharacter _data)
	{
		uid = _data.uid;
		GridPosition = new SGridPos(_data.gridPos);
		m_iEntityLevel = _data.iLevel;
		m_iEntityLinkUID = _data.linkedToUid;       

		if (_data.bWayEnabled)
		{
			// Only stored here because the mover does not exist yet; CreateVisualObject applies
			// it.
			m_fTmpDataWayMover = _data.fWayDelayTime;      
		}

		dirty = false;
	}

	public override string ToString()
	{
		CEntityDescriptionCharacter desc = DescriptionContainer.CharacterDescription;
		return desc.m_Name + " uid:" + uid;
	}

	public override string ToStringDetailed()
	{
		CEntityDescriptionCharacter desc = DescriptionContainer.CharacterDescription;
		return desc.m_Name + " uid:" + uid + " id:" + desc.m_Id + " lvl: " + Level + " lnk: " + m_iEntityLinkUID;
	}


	public virtual CRTypes.ESlotType GetSlotType()
	{
		return CRTypes.ESlotType.INVALID;
	}
	public virtual CRTypes.ESlotType GetActionSlotType()
	{
		return CRTypes.ESlotType.INVALID;
	}

	public void SnapToGridInternal(tk2dTileMap _TileMap, SGridPos _Pos)
	{
		// Only the logical position changes; the visual is not moved here.
		GridPosition = _Pos;
	}

	public void SetVisitPosition(Vector3 vPos, float fRot)
	{
		// The grid position is marked invalid while the visual is placed at a free world position,
		// rotated only around the Y axis.
		GridPosition = SGridPos.Invalid;
		if (Visual != null)
		{
			Visual.transform.position = vPos;
			Visual.transform.rotation = Quaternion.Euler(0f, fRot, 0f);
		}
	}


    public void SetDragPos(Vector3 vPos)
    {
        m_vDragPos = vPos;
    }

    /// <summary>
    /// Moves the dragged visual without the initialization check that OnUpdate makes and without
    /// ticking the mover.
    /// </summary>
    public void OnTempUpdate()
    {
        if (m_bIsDragging)
        {
            m_Visual.transform.position = m_vDragPos;
        }
    }

	public override void OnUpdate()
	{
		base.OnUpdate();

		if (!m_bIsInitialized)
		{
			return;
		}
        
        // While dragging, the mover is not updated, so the character does not walk away from the
        // pointer.
        if(m_bIsDragging)
        {
            m_Visual.transform.position = m_vDragPos;
        }
        else if (m_GridMover != null)
        {
            m_GridMover.OnUpdate();
        }
	}

	public override void OnClickDown()
	{
        if (GridMover != null)
        {
            // A click interrupts the current way before the character is selected.
            GridMover.BreakWay();
        }

        // Selects whichever object was clicked.
        CSelectionManager.Instance.SelectEntity(this);

		base.OnClickDown();
	}

	public override void OnClickUp()
	{
		// In case this object was previously selected, it must now be deselected.
		if (CSelectionManager.Instance.CompareSelectedEntity(this))
		{
            CSelectionManager.Instance.SelectEntity(null);
		}
		base.OnClickUp();
	}

	public override void OnDragStart()
	{
        m_bIsDragging = true;
        // The drag target starts at the origin and then follows whatever SetDragPos supplies.
        m_vDragPos = Vector3.zero;

        m_vBackupPos = Visual.transform.position;
        m_vBackupScale = Visual.transform.localScale;

        // Doubles the saved scale, for example (1,1,1) becomes (2,2,2). OnDragTraceEnd restores
        // the saved value.
        Visual.transform.localScale = m_vBackupScale * 2;
        if (VisualCharacter != null)
        {
            VisualCharacter.ApplyDragShader(true);
        }

		base.OnDragTraceStart();
	}


	public virtual bool TestDropValid(CEntity _dstEntity)
	{
		// Base characters accept no drop target; subclasses override this.
		return false;
	}


	public override void OnDragTraceEnd(SGridPos gridPos)
	{
		if (CSelectionManager.Instance.CompareSelectedEntity(this))
		{
            CSelectionManager.Instance.SelectEntity(null);
		}

        m_bIsDragging = false;

        // The drag always ends with the visual back at its pre-drag position and scale, whatever
        // the drop result. Any move to the drop target is left to the drop handlers.
        Visual.transform.position = m_vBackupPos;
        Visual.transform.localScale = m_vBackupScale;

        m_vDragPos = Vector3.zero;
        m_vBackupPos = Vector3.zero;
        m_vBackupScale = Vector3.one;

        if (VisualCharacter != null)
        {
            VisualCharacter.ApplyDragShader(false);
            
        }

        // Ending a drag in a drag-wish mode returns the GUI to the matching assign-wish mode.
        // Other modes are left unchanged.
        if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_WISH_HORSE)
        {
            CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.ASSIGN_WISH_HORSE);
        }
        else if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_WISH_HUMAN)
        {
            CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.ASSIGN_WISH_HUMAN);
        }

		CDralaviaDebug.Log("Drop to: " + gridPos.ToString());

		// An invalid drop position skips both the target lookup and ProcessDropOn.
		if (gridPos.IsValid())
		{
			CEntity dropEntity = CTerrainManager.Instance.Terrain.Grid.GetEntityAtGridPos(gridPos);
			if (dropEntity != null)
			{
				// The entity on the tile handles the drop first. ProcessDropOn is still called
				// when no entity is found or the entity is not stationary, and then it receives
				// null.
				dropEntity.HandleDrop(this);
				CDralaviaDebug.LogError("Drop Object on: " +  dropEntity.Visual.name);
			}


			ProcessDropOn(dropEntity as CEntityStationary, false);

		}

		base.OnDragTraceEnd(gridPos);
	}

	public virtual void ProcessDropOn(CEntityStationary _dropOn, bool _bFromManager)
	{
	}




	protected virtual void OnGridMoverStateChanged(CCharacterGridMover.eSTATE _newState)
	{

	}

	public override void OnOverheadButtonPressed(string _elementId, UnityEngine.UI.Selectable _button)
	{
		CDralaviaDebug.Log("Button: " + _elementId + " pressed on " + GetType().FullName );

		// Each producer attached to this entity gets the button press, in list order.
		if (m_Producers != null)
		{
			for (int i = 0; i < m_Producers.Count; i++)
			{
				m_Producers[i].OnEntityOverheadButtonPressed(_elementId, _button  );
			}
		}
	}
	protected virtual void OnEmptyClick(CEntity _entity)
	{

	}

	/// <summary>
	/// Rolls the table's items for the given efficiency, credits each one and shows a claim icon
	/// for it, then returns the rolled items as a new table. A null table returns null with no side
	/// effects.
	/// </summary>
	public virtual CResourceTable SpawnResources(CResourceTable table, float _efficiency)
	{
		if (table == null)
		{
			return null;
		}


		List<CResourceItemData> items = table.GenerateResourceItems(_efficiency);

			CDralaviaDebug.LogError("CharSpawned Resources with Efficiency: " + _efficiency);


		for (int i = 0; i < items.Count; ++i)
		{
			CResourceItemData data = items[i];

            // Notify the KPI system of the reward.
            HarborMaster.KPI.CResourceKPI kpiReward = new HarborMaster.KPI.CResourceKPI(HarborMaster.KPI.EKPIReason.REASON_WISH, uid, EntityId);

            // Every rolled item, products and collectables included, is reported as generated by a
            // fulfilled wish.
            CPlayerManager.Instance.NotifyResourceGenerated(CRTypes.EResourceGenerationCause.WishFulfilled, data.type, data.amount);

		    // If this is a Collectable, it means we need to call CInventoryResourceItem.AddItem.
		    if(data.type == CRTypes.EResourceType.COLLECTABLE)
		    {
		        // Collectables need to be handled by the CInventoryManager
		        CInventoryManager.Instance.Inventory.AddItem(data.subResourceType, data.amount, kpiReward);
		    }
            else if (!CRTypes.IsProduct(data.type))
		    {
                // Let the player manager add the item
		        CPlayerManager.Instance.AdjustResourceAmount(data.type, data.amount, false, kpiReward);
				CDralaviaDebug.LogError("Spawn: " + data.type + " Amount: " + data.amount);
		    }      

			// The icon is created at the visual's claim position and put on the visual's layer, so
			// it renders with the character.
			CClaimIcon2 icon = CMainGUI.Instance.CreateClaimIcon(data, Visual.GetClaimPosition(), this);
			icon.SetIconClaimTime(1f);
			icon.transform.position = Visual.GetClaimPosition();
			icon.gameObject.layer = Visual.gameObject.layer;
		}

		CResourceTable visualTable = new CResourceTable();
		visualTable.FromResourceItems(items);
		return visualTable;
	}


	public virtual void PlayDefaultIdleSet()
	{
	}


	public void ResetHirarchyToBaseCharacter()
	{
		if (VisualCharacter == null)
		{
			return;
		}

		// worldPositionStays true keeps the character where it stands in the world when it is
		// moved back under the shared root.
		if (VisualCharacter.transform.parent != EntityRootObject.transform)
		{
			VisualCharacter.transform.SetParent(EntityRootObject.transform, true);
		}
	}

	public void ChangeHirarchyTo(GameObject _obj, string _subName)
	{
		if (VisualCharacter == null || _obj == null)
		{
			return;
		}

		// A null or empty sub name attaches the character directly to _obj. Otherwise a child
		// transform found by that name becomes the parent. Either way the character snaps to the
		// parent's origin with no local rotation.
		if (_subName == null || _subName.Length == 0)
		{
			VisualCharacter.transform.SetParent(_obj.transform, true);
			VisualCharacter.transform.localRotation = Quaternion.identity;
			VisualCharacter.transform.localPosition = Vector3.zero;
		}
		else
		{
			Transform subTarget = CUnityUtils.FindScript<Transform>(_obj, _subName, true);

			VisualCharacter.transform.SetParent(subTarget, true);
			VisualCharacter.transform.localRotation = Quaternion.identity;
			VisualCharacter.transform.localPosition = Vector3.zero;
		}
	}

	public virtual void PlayDropSound(bool bValid)
	{
		if (bValid)
		{
			CAudioManager.Instance.Play("sfx_drop_positive_effekt");
		}
		else
		{
			CAudioManager.Instance.Play("sfx_drop_negative");
		}
	}

    /// <summary>
    /// Base characters earn nothing offline and return an empty table rather than null.
    /// </summary>
    public virtual CResourceTable CalculateOfflineProgress(int _time)
    {
        return new CResourceTable();
    }
}
