using System;

/// <summary>
/// Holds the mode the game's GUI is in (default view, a shop, assigning or dragging a character,
/// a menu) and tells listeners when it changes. While disabled (the game being torn down or not
/// started) the mode stays DEFAULT and changes are ignored.
/// </summary>
public class CGuiHandler
{
	public enum MODE
	{
		DEFAULT = 0,
		SHOW_RADIALMENU,
		SHOW_BUILDINGINFO,
		SHOW_BUILDINGPART_SHOP,
		SHOW_RECEPTION,
		SHOW_EVENTMENU,
		SHOW_LEVELUP,
		SHOW_MOVEMENU,
		SHOW_PROFILEMENU,
		SHOW_QUESTMENU,
		MOVE_BUILDING,
		HORSE_SHOP,
		PERSONAL_SHOP,
		BUYSELL_BREEDING_HORSE,
		DRAG_BUY_HORSE,
		DRAG_BUY_PERSONAL,
		ASSIGN_WISH_HUMAN,
		DRAG_WISH_HUMAN,
		ASSIGN_WISH_HORSE,
		DRAG_WISH_HORSE,
		DRAG_ACCEPT_CUSTOMER,
		ASSIGN_COMBINEDWISH_HORSE,
		DRAG_ASSIGN_COMBINEDWISH_HORSE,
		ASSIGN_HORSE_STABLE,
		DRAG_HORSE_STABLE,
		ASSIGN_FOAL_STABLE,
		DRAG_FOAL_STABLE,
		ASSIGN_TRAINING_OPEN,
		DRAG_ASSIGN_TRAINING_OPEN,
		ASSIGN_TRAINING_CLOSED,
		DRAG_ASSIGN_TRAINING_CLOSED,
		ASSIGN_BREEDING_HORSES,
		DRAG_BREEDING_HORSE,
		ASSIGN_EVENT_HORSES,
		DRAG_EVENT_HORSE,
	}

	private static CGuiHandler s_Instance;

	private MODE m_Mode = MODE.DEFAULT;
	private bool m_bEnabled = true;

	/// <summary>
	/// Called with the new mode after each change.
	/// </summary>
	public CDralaviaGenericDelegate<Action<MODE>> delegateModeChanged;

	public static CGuiHandler Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = new CGuiHandler();
			}
			return s_Instance;
		}
	}

	public MODE Mode
	{
		get { return m_Mode; }
		set { ChangeMode(value); }
	}

	public bool Enabled
	{
		get { return m_bEnabled; }
		set
		{
			m_bEnabled = value;
			if (!m_bEnabled)
			{
				m_Mode = MODE.DEFAULT;
			}
		}
	}

	public void ChangeMode(MODE _Mode)
	{
		if (!m_bEnabled || m_Mode == _Mode)
		{
			return;
		}
		CDralaviaDebug.Log("CGuiHandler: mode " + m_Mode + " -> " + _Mode);
		// A building is moved in edit mode, entered keeping the selected building and left with the
		// move modes (a building being placed from the shop keeps its own edit mode).
		bool wasMoving = (m_Mode == MODE.MOVE_BUILDING || m_Mode == MODE.SHOW_MOVEMENU) && CEntityManager.Instance.SpawnedEntity == null;
		m_Mode = _Mode;
		if (_Mode == MODE.MOVE_BUILDING)
		{
			CEntityManager.Instance.EnableDragEditMode();
		}
		else if (wasMoving && _Mode != MODE.SHOW_MOVEMENU)
		{
			CEntityManager.Instance.DisableEditMode();
		}
		if (delegateModeChanged != null && delegateModeChanged.Valid)
		{
			delegateModeChanged.Invoke(_Mode);
		}
	}

	/// <summary>
	/// True while a character is being assigned to a building (chosen or dragged); buying from a
	/// shop by dragging does not count.
	/// </summary>
	public bool IsAssignInProgress()
	{
		switch (m_Mode)
		{
		case MODE.ASSIGN_WISH_HUMAN:
		case MODE.DRAG_WISH_HUMAN:
		case MODE.ASSIGN_WISH_HORSE:
		case MODE.DRAG_WISH_HORSE:
		case MODE.DRAG_ACCEPT_CUSTOMER:
		case MODE.ASSIGN_COMBINEDWISH_HORSE:
		case MODE.DRAG_ASSIGN_COMBINEDWISH_HORSE:
		case MODE.ASSIGN_HORSE_STABLE:
		case MODE.DRAG_HORSE_STABLE:
		case MODE.ASSIGN_FOAL_STABLE:
		case MODE.DRAG_FOAL_STABLE:
		case MODE.ASSIGN_TRAINING_OPEN:
		case MODE.DRAG_ASSIGN_TRAINING_OPEN:
		case MODE.ASSIGN_TRAINING_CLOSED:
		case MODE.DRAG_ASSIGN_TRAINING_CLOSED:
		case MODE.ASSIGN_BREEDING_HORSES:
		case MODE.DRAG_BREEDING_HORSE:
		case MODE.ASSIGN_EVENT_HORSES:
		case MODE.DRAG_EVENT_HORSE:
			return true;
		default:
			return false;
		}
	}
}
