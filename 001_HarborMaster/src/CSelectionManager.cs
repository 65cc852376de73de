using System;
using System.Collections.Generic;

using HarborMaster;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Turns the player's pointer input on the farm into selection, clicks and drags of entities.
/// A press on an entity calls its OnClickDown, the release on the same entity its OnClickUp and
/// OnClick; a release on no entity is an empty click (onEmptyClick, then the selection is
/// dropped). A drag (BeginDrag) moves the selected entity with the pointer until the pointer is
/// released or EndDrag is called: a character follows the pointer and is dropped on the cell
/// under it, a building is moved as a preview and placed on the grid when the drag ends.
/// Selection filters (e.g. of the tutorial or the shops) decide which entities may be clicked.
/// Input is locked while any caller holds a lock (LockInput / UnlockInput are counted; the count
/// takes effect in UpdateInputLock).
/// </summary>
public class CSelectionManager : CSelectionScopeHandler
{
	/// <summary>
	/// The placement a selected building had when it was selected.
	/// </summary>
	public class CSelectedStationaryInfo
	{
		private CEntityStationary m_Stationary;
		private CEntityGridPlacement m_Placement;

		public CSelectedStationaryInfo(CEntityStationary _Stationary)
		{
			m_Stationary = _Stationary;
			m_Placement = _Stationary.GridPlacement;
		}

		/// <summary>
		/// True when _Entity is the selected building and now stands elsewhere (or flipped).
		/// </summary>
		public bool HasMoved(CEntity _Entity)
		{
			return _Entity == m_Stationary && m_Stationary.GridPlacement.HasChanged(m_Placement);
		}
	}

	private static CSelectionManager s_Instance;

	private CEntity m_SelectedEntity;
	private CSelectedStationaryInfo m_SelectedStationaryInfo;
	private List<IEntitySelectionFilter> m_SelectionFilters = new List<IEntitySelectionFilter>();

	private int m_iLockCount;
	private bool m_bInputDisabled;
	private int m_iDisabledForLoops;

	private bool m_bPressed;
	private CEntity m_PressedEntity;

	private bool m_bDragging;
	private CEntity m_DragEntity;
	private CEntity m_LastDragEntity;

	public CDralaviaGenericDelegate<Action<CEntity>> onEmptyClick;
	public CDralaviaGenericDelegate<Action<CEntity>> OnDragStart;
	public CDralaviaGenericDelegate<Action<CEntity>> OnDragEnd;

	/// <summary>
	/// While set, the selection only changes through SelectEntity with _bForce.
	/// </summary>
	public bool IsSelectionChangeAllowed = true;

	/// <summary>
	/// While set, a click on an entity does not reach it (empty clicks still count).
	/// </summary>
	public bool DisableOnClick;

	/// <summary>
	/// While cleared, a click on no entity is ignored.
	/// </summary>
	public bool IsEmptyClickAllowed = true;

	public static CSelectionManager Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = new CSelectionManager();
			}
			return s_Instance;
		}
	}

	/// <summary>
	/// True while the pointer is over a GUI element.
	/// </summary>
	public static bool IsPointerOverGameObject()
	{
		return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
	}

	public CEntity SelectedEntity
	{
		get { return m_SelectedEntity; }
	}

	public CEntityStationary SelectedStationary
	{
		get { return m_SelectedEntity as CEntityStationary; }
	}

	public CSelectedStationaryInfo SelectedStationaryInfo
	{
		get { return m_SelectedStationaryInfo; }
	}

	public bool IsDragging
	{
		get { return m_bDragging; }
	}

	/// <summary>
	/// The entity of the current or the last drag.
	/// </summary>
	public CEntity LastDragEntity
	{
		get { return m_LastDragEntity; }
	}

	/// <summary>
	/// Number of updates in which input is ignored from now on.
	/// </summary>
	public int DisabledForLoops
	{
		set { m_iDisabledForLoops = value; }
	}

	public bool InputDisabled
	{
		get { return m_bInputDisabled; }
	}

	#region input lock

	public void LockInput()
	{
		++m_iLockCount;
	}

	public void UnlockInput()
	{
		if (m_iLockCount > 0)
		{
			--m_iLockCount;
		}
		else
		{
			CDralaviaDebug.LogWarning("CSelectionManager.UnlockInput without a lock.");
		}
	}

	/// <summary>
	/// Applies the lock count: input is disabled while any lock is held. A drag in progress is
	/// ended when input becomes locked.
	/// </summary>
	public void UpdateInputLock()
	{
		bool disabled = m_iLockCount > 0;
		if (disabled && !m_bInputDisabled)
		{
			m_bPressed = false;
			m_PressedEntity = null;
			EndDrag();
		}
		m_bInputDisabled = disabled;
	}

	#endregion

	#region selection filters

	public void AddSelectionFilter(IEntitySelectionFilter _Filter)
	{
		if (!m_SelectionFilters.Contains(_Filter))
		{
			m_SelectionFilters.Add(_Filter);
		}
	}

	public void RemoveSelectionFilter(IEntitySelectionFilter _Filter)
	{
		m_SelectionFilters.Remove(_Filter);
	}

	public void ClearSelectionFilters()
	{
		m_SelectionFilters.Clear();
	}

	/// <summary>
	/// True when every filter allows the entity.
	/// </summary>
	private bool IsEntityAllowed(CEntity _Entity, bool _bRelease)
	{
		foreach (IEntitySelectionFilter filter in m_SelectionFilters.ToArray())
		{
			if (!filter.EntityAllowed(_Entity, _bRelease))
			{
				return false;
			}
		}
		return true;
	}

	#endregion

	#region selection

	/// <summary>
	/// Selects the entity (null deselects). Unless forced, it is refused while selection changes
	/// are not allowed or a filter refuses the entity.
	/// </summary>
	public void SelectEntity(CEntity _Entity, bool _bForce = false)
	{
		if (_Entity == null)
		{
			Deselect();
			return;
		}
		if (!_bForce && (!IsSelectionChangeAllowed || !_Entity.IsCurrentlySelectable() || !IsEntityAllowed(_Entity, false)))
		{
			return;
		}
		m_SelectedEntity = _Entity;
		CEntityStationary stationary = _Entity as CEntityStationary;
		m_SelectedStationaryInfo = stationary != null ? new CSelectedStationaryInfo(stationary) : null;
	}

	public void Deselect()
	{
		m_SelectedEntity = null;
		m_SelectedStationaryInfo = null;
	}

	public bool CompareSelectedEntity(CEntity _Entity)
	{
		return m_SelectedEntity != null && m_SelectedEntity == _Entity;
	}

	/// <summary>
	/// The entity under the pointer, null when there is none.
	/// </summary>
	public CEntity GetEntityOnCurPosition()
	{
		if (CEntityManager.Instance == null || CHorseFarmCamera.CurrentCam == null)
		{
			return null;
		}
		return CEntityManager.Instance.EntityColliderPickingTest(Input.mousePosition);
	}

	/// <summary>
	/// Whether the selected building could be placed where its preview stands.
	/// </summary>
	public bool IsSelectedEntityPlaceable()
	{
		CEntityStationary stationary = SelectedStationary;
		CTerrain terrain = CTerrainManager.Instance.Terrain;
		if (stationary == null || terrain == null || !stationary.GridPosition.IsValid())
		{
			return false;
		}
		return terrain.Grid.IsEntityPlaceable(stationary.GridPosition, stationary, stationary.EntityFlipped, CEntityManager.Instance.LevelDesignModeEnabled);
	}

	/// <summary>
	/// Turns the selected building (its preview while it is being moved).
	/// </summary>
	public void FlipSelectedEntity()
	{
		CEntityStationary stationary = SelectedStationary;
		if (stationary == null)
		{
			return;
		}
		stationary.Flip();
		CTerrain terrain = CTerrainManager.Instance.Terrain;
		if (terrain != null)
		{
			CheckScopeStatus(terrain.Grid, stationary.GridPosition, stationary);
		}
	}

	#endregion

	#region drag

	/// <summary>
	/// Starts dragging the selected entity. A building is moved as a preview of its placement.
	/// </summary>
	public void BeginDrag(bool _bFromSelection)
	{
		CEntity entity = m_SelectedEntity;
		if (entity == null || m_bDragging)
		{
			return;
		}
		m_bDragging = true;
		m_DragEntity = entity;
		m_LastDragEntity = entity;
		// The pointer that started the drag is the one that ends it.
		m_bPressed = false;
		m_PressedEntity = null;

		CEntityStationary stationary = entity as CEntityStationary;
		if (stationary != null && stationary != CEntityManager.Instance.SpawnedEntity)
		{
			stationary.EnableMovedPos();
		}
		entity.OnDragStart();
		if (OnDragStart != null && OnDragStart.Valid)
		{
			OnDragStart.Invoke(entity);
		}
	}

	/// <summary>
	/// Ends the drag: a character is dropped on the cell under the pointer, a moved building is
	/// placed on the grid at its preview (or goes back where it stood if it cannot stand there).
	/// </summary>
	public void EndDrag()
	{
		if (!m_bDragging)
		{
			return;
		}
		m_bDragging = false;
		CEntity entity = m_DragEntity;
		m_DragEntity = null;

		SGridPos dropPos = GetPointerGridPos();
		CEntityStationary stationary = entity as CEntityStationary;
		if (stationary != null && stationary != CEntityManager.Instance.SpawnedEntity && stationary.HasMovedPosChanged())
		{
			if (!IsSelectedEntityPlaceable() || !CEntityManager.Instance.TryPlaceEntityOnGrid(stationary, false))
			{
				stationary.RevertMovedPos();
			}
		}
		entity.OnDragTraceEnd(dropPos);
		entity.OnDragEnd();
		if (OnDragEnd != null && OnDragEnd.Valid)
		{
			OnDragEnd.Invoke(entity);
		}
	}

	/// <summary>
	/// The point on the ground (y = 0) under the pointer, as the farm camera sees it.
	/// </summary>
	private bool GetPointerGroundPos(out Vector3 _Pos)
	{
		_Pos = Vector3.zero;
		Camera camera = CHorseFarmCamera.CurrentCam;
		if (camera == null)
		{
			return false;
		}
		Ray ray = camera.ScreenPointToRay(Input.mousePosition);
		Plane ground = new Plane(Vector3.up, Vector3.zero);
		float distance;
		if (!ground.Raycast(ray, out distance))
		{
			return false;
		}
		_Pos = ray.GetPoint(distance);
		return true;
	}

	private SGridPos GetPointerGridPos()
	{
		SGridPos pos = SGridPos.Invalid;
		Vector3 ground;
		if (CTerrainManager.Instance.Terrain != null && GetPointerGroundPos(out ground))
		{
			if (!CTerrain.TileMap.GetTileAtPosition(ground, out pos.x, out pos.y))
			{
				pos = SGridPos.Invalid;
			}
		}
		return pos;
	}

	private void UpdateDrag()
	{
		Vector3 ground;
		if (!GetPointerGroundPos(out ground))
		{
			return;
		}
		CEntityCharacterCore character = m_DragEntity as CEntityCharacterCore;
		if (character != null)
		{
			character.SetDragPos(ground);
			return;
		}
		CEntityGridObject gridObject = m_DragEntity as CEntityGridObject;
		SGridPos pos = GetPointerGridPos();
		if (gridObject != null && pos.IsValid() && pos != gridObject.GridPosition)
		{
			gridObject.GridPosition = pos;
			CEntityStationary stationary = gridObject as CEntityStationary;
			if (stationary != null)
			{
				CheckScopeStatus(CTerrainManager.Instance.Terrain.Grid, pos, stationary);
			}
		}
	}

	#endregion

	/// <summary>
	/// Handles the pointer for this frame (called by the entity manager's update).
	/// </summary>
	public void OnUpdateManager(float aTimeElapsed)
	{
		if (m_iDisabledForLoops > 0)
		{
			--m_iDisabledForLoops;
			return;
		}
		CInputManager input = CInputManager.Instance;
		if (m_bInputDisabled || input == null)
		{
			return;
		}

		if (m_bDragging)
		{
			if (input.InputClick)
			{
				UpdateDrag();
			}
			else
			{
				EndDrag();
			}
			return;
		}

		if (input.InputClickDown && !IsPointerOverGameObject())
		{
			m_bPressed = true;
			m_PressedEntity = GetEntityOnCurPosition();
			if (m_PressedEntity != null && !DisableOnClick && m_PressedEntity.IsCurrentlyClickable() && IsEntityAllowed(m_PressedEntity, false))
			{
				m_PressedEntity.OnClickDown();
				// A building being placed or moved is dragged from the press on.
				if (m_PressedEntity == m_SelectedEntity && m_PressedEntity is CEntityStationary && CEntityManager.Instance.EditModeEnabled && m_PressedEntity.IsCurrentlyDraggable())
				{
					BeginDrag(false);
				}
			}
		}
		else if (input.InputClickUp && m_bPressed)
		{
			m_bPressed = false;
			CEntity pressed = m_PressedEntity;
			m_PressedEntity = null;
			if (IsPointerOverGameObject())
			{
				return;
			}
			CEntity entity = GetEntityOnCurPosition();
			if (entity == null)
			{
				if (IsEmptyClickAllowed)
				{
					CEntity selected = m_SelectedEntity;
					if (onEmptyClick != null && onEmptyClick.Valid)
					{
						onEmptyClick.Invoke(selected);
					}
					if (IsSelectionChangeAllowed)
					{
						Deselect();
					}
				}
			}
			else if (entity == pressed && !DisableOnClick && entity.IsCurrentlyClickable() && IsEntityAllowed(entity, true))
			{
				entity.OnClickUp();
				entity.OnClick();
			}
		}
	}
}
