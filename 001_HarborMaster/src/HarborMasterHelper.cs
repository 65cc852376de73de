/*
 * Provides a small drag dialog plus helper types for spawning stationaries and combining horse
 * properties. The dialog reads its parameters in OnParams. OnStart then shows a clone of the
 * character, its level and wish icon, wires the select button's drag events, and adds a HUD slot
 * set for every building the character may be dropped on. Dragging hands control to the caller
 * through the callback and swaps the dialog's arrows for the HUD slots' arrows. Spawn parameters
 * carry optional success and abort callbacks, and the combine class maps an unordered pair of
 * horse properties to a result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dralavia;
using Dralavia.Xml;
using Dralavia.VSL;
using HarborMaster;
using UnityEngine.UI;

public class CSmallDragDialog : CGuiLogicBase
{
	public enum ACTION
	{
		ACTION_CLOSE,
		ACTION_SELECT,
	};
	
	/// <summary>
	/// Becomes true on the third OnUpdate after creation, counted down by m_iLoopLoadDoneDelay, and
	/// is exposed through Loaded.
	/// </summary>
	private bool						m_bLoadDone						= (false);			
	
	protected CSmallDragDialogParams	m_Params						= null;
	private Canvas						m_Canvas						= (null);
	private RectTransform				m_DstRect						= (null);
	
	/// <summary>
	/// Zero means no activation is pending; OnStart sets it to 2 when a canvas exists, so the
	/// canvas is enabled during the second OnUpdate.
	/// </summary>
	private int							m_iSingleActivateCanvasDelay	= (0);
	private	int							m_iLoopLoadDoneDelay			= (3);
	
	private CVisualCharacter			m_ClonedChar = null;
			
	private GameObject					m_overheadGrp = null;
	private Image						m_overheadWishIcon = null;
	private GameObject					m_Arrows = null;
	private Text						m_LevelText = null;

    /// <summary>
    /// Filled in OnStart through OnAddHudSlot and toggled during drags; OnEnd sets it to null.
    /// </summary>
    private List<CBuildingHUDSlots>     m_HudSlots = new List<CBuildingHUDSlots>();

	public CSmallDragDialog()
	{
		Scene = "SmallDragDialog";
		CGuiLogicBase.AddToQuicklinkCloseable(this);
	}

	public bool Loaded
	{
		get { return m_bLoadDone; }
	}

	public override void OnParams(CLogicParams _Params)
	{
		base.OnParams(_Params);
		m_Params = _Params as CSmallDragDialogParams;
	}

	public override void OnStart()
	{
		// Personal horse and human handling stay disabled from here until OnEnd resets both flags.
		CEntityPersonalHorseManager.DisableHorseHandling = true;
		CEntityPersonalHumanManager.DisableHumanHandling = true;

		base.OnStart();

		m_Canvas = GuiScreens[0].gameObject.GetComponent<Canvas>();
		m_Arrows = CUnityUtils.FindTransform(GuiScreens[0].gameObject.transform, "Arrows").gameObject;
		m_LevelText = FindElement<Text>("txt_Level", true);
		// m_Params is dereferenced here, so OnParams must have supplied a CSmallDragDialogParams
		// before OnStart runs.
		m_LevelText.text = m_Params.m_Level.ToString();

		if (m_Canvas != null)
		{
			m_Canvas.worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
			m_iSingleActivateCanvasDelay = 2;
		}

		m_DstRect = FindTransform("PosCharacter", true);

		if (m_Params != null && m_Params.m_Char != null)
		{
			// Quaternion.EulerAngles reads radians, so the Y turn is 3.14 for other characters and
			// 3.14 × 0.75 = 2.355 for horses.
			float rotationFactor = 1f;
			if (m_Params.m_Char is CEntityHorse)
			{
				rotationFactor = 0.75f;
			}

			CVisualCharacter visual = m_Params.m_Char.Visual as CVisualCharacter;
			// The clone sits under PosCharacter at the local origin with a uniform scale of 15;
			// the dialog owns it and destroys it in OnEnd.
			m_ClonedChar = visual.InstantiateDisabled();
			m_ClonedChar.transform.parent = m_DstRect;
			m_ClonedChar.transform.localPosition = Vector3.zero;
			m_ClonedChar.transform.localScale = new Vector3(15f, 15f, 15f);
			m_ClonedChar.transform.rotation = Quaternion.identity;
			m_ClonedChar.transform.localRotation = Quaternion.EulerAngles(new Vector3(0f, 3.14f * rotationFactor, 0f));
		}

		RectTransform wishInfoRect = CUnityUtils.FindScript<RectTransform>(GuiScreens[0].gameObject, "Wish_Info", true);
		m_overheadGrp = wishInfoRect.gameObject;
		m_overheadWishIcon = CUnityUtils.FindScript<Image>(m_overheadGrp, "Overhead_icon", true);

		// A WishId of -1 hides the overhead wish group; any other id shows the icon named by the
		// wish manager.
		if (m_Params.m_Char.WishId == -1)
		{
			m_overheadGrp.SetActive(false);
		}
		else
		{
			m_overheadWishIcon.sprite = CWishSpriteInfo.Instance.GetSpriteByName(CCharacterWishManager.Instance.GetIconNameCore(m_Params.m_Char.WishId));
			m_overheadGrp.SetActive(true);
		}

		Button selectButton = CUnityUtils.FindScript<Button>(GuiScreens[0].gameObject, "BtnSelectChar");
		if (selectButton == null)
		{
			throw new GameConfigException("Cant find BtnSelectChar in SmallDragDialog");
		}

		// Each non-null screen receives the select button's callbacks plus begin-drag and end-drag
		// triggers, which OnUGuiButtonEvent reacts to.
		foreach (CUGuiScreen screen in GuiScreens)
		{
			if (screen != null)
			{
				screen.SetupCallbackReceiver(selectButton);
				screen.AddTriggerEvents(selectButton, EUGuiEvents.BeginDrag | EUGuiEvents.EndDrag);
			}
		}

		// Only buildings that pass OnAddHudSlot's target test get a HUD slot set.
		CEntityManager.Instance.ForEachEntityOfType<CEntityStationaryWithSlots>(OnAddHudSlot);
	}

	public override void OnEnd()
	{
		m_HudSlots = null;

		if (m_Canvas != null)
		{
			m_Canvas.enabled = false;
		}

		if (m_ClonedChar != null)
		{
			UnityEngine.Object.DestroyImmediate(m_ClonedChar);
			m_ClonedChar = null;
		}

		CEntityPersonalHorseManager.DisableHorseHandling = false;
		CEntityPersonalHumanManager.DisableHumanHandling = false;

		base.OnEnd();
	}

	public override void OnUGuiButtonEvent(UnityEngine.EventSystems.EventTriggerType _EventType, Selectable _Button, string _EventIdentifier)
	{
		base.OnUGuiButtonEvent(_EventType, _Button, _EventIdentifier);

		switch (_EventType)
		{
			case UnityEngine.EventSystems.EventTriggerType.BeginDrag:
				// A drag starts a selection only when nothing is selected yet. The callback then
				// receives ACTION_SELECT, and the dialog's own arrows give way to arrows on each
				// valid building.
				if (_Button.name == "BtnSelectChar" && CSelectionManager.Instance.SelectedEntity == null)
				{
					if (m_Params.callback != null)
					{
						m_Params.callback(ACTION.ACTION_SELECT);
					}

					m_Arrows.SetActive(false);

					foreach (CBuildingHUDSlots hudSlot in m_HudSlots)
					{
						hudSlot.SetArrowVisible(true);
					}
				}
				break;

			case UnityEngine.EventSystems.EventTriggerType.EndDrag:
				// Reference equality checks that the entity still selected at drag end is this
				// dialog's character. Only then are the arrows swapped back and, for a horse
				// source type, the drop sound played.
				if (object.ReferenceEquals(CSelectionManager.Instance.SelectedEntity, m_Params.m_Char))
				{
					m_Arrows.SetActive(true);

					if (m_Params.m_SourceType == CRTypes.ESlotType.ACTIONHORSE || m_Params.m_SourceType == CRTypes.ESlotType.HORSE)
					{
						CAudioManager.Instance.Play("sfx_horse_drop");
					}

					foreach (CBuildingHUDSlots hudSlot in m_HudSlots)
					{
						hudSlot.SetArrowVisible(false);
					}
				}
				break;
		}
	}

	public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
	{
		// Only the BtnClose release is handled here, and nothing happens when no callback is set.
		if (_EventIdentifier == "BtnClose" && m_Params.callback != null)
		{
			m_Params.callback(ACTION.ACTION_CLOSE);
		}
	}

	private void OnAddHudSlot(CEntity _entity)
	{
		if (!(_entity is CEntityStationaryWithSlots))
			return;

		CEntityStationaryWithSlots building = _entity as CEntityStationaryWithSlots;

		// A building counts unless the drop test reports WRONG_BUILDING, so other errors in the
		// result still leave it a target; characters that are neither human nor horse mark no
		// building.
		bool isValidTarget = false;
		if (m_Params.m_Char is CEntityHuman)
		{
			isValidTarget = !(m_Params.m_Char as CEntityHuman).TestDropCharToBuildingWishValid(building).IsError(EIngameError.WRONG_BUILDING);
		}
		else if (m_Params.m_Char is CEntityHorse)
		{
			isValidTarget = !(m_Params.m_Char as CEntityHorse).TestDropHorseToBuildingWishValid(building).IsError(EIngameError.WRONG_BUILDING);
		}

		if (isValidTarget)
		{
			CBuildingHUDSlotsParam hudParam = new CBuildingHUDSlotsParam();
			hudParam.m_SourceType = m_Params.m_SourceType;
			hudParam.m_SourceCharacter = m_Params.m_Char;
			hudParam.m_DestinationBuilding = building;

			CBuildingHUDSlots hudSlots = CMainGUI.Instance.AddBuildingHUDSlots(hudParam);
			// New HUD slots start with hidden arrows until a drag begins.
			if (hudSlots != null)
			{
				hudSlots.SetArrowVisible(false);
				m_HudSlots.Add(hudSlots);
			}
		}
	}

	public override void OnUpdate()
	{
		// This runs before base.OnUpdate. With the start value 3, the third call reaches 0 and
		// sets m_bLoadDone, after which the block is skipped.
		if (!m_bLoadDone && m_iLoopLoadDoneDelay > 0)
		{
			m_iLoopLoadDoneDelay--;
			if (m_iLoopLoadDoneDelay <= 0)
			{
				m_iLoopLoadDoneDelay = 0;
				m_bLoadDone = true;
			}
		}

		base.OnUpdate();

		if (m_iSingleActivateCanvasDelay > 0)
		{
			m_iSingleActivateCanvasDelay--;
			if (m_iSingleActivateCanvasDelay <= 0)
			{
				m_iSingleActivateCanvasDelay = 0;
				m_Canvas.enabled = true;
			}
		}

		// Forces every canvas to update on every frame, including frames before the delayed canvas
		// is enabled.
		Canvas.ForceUpdateCanvases();
	}
};

public class CSmallDragDialogParams : CLogicParams
{
	public CSmallDragDialogParams(string _Identifier)
	{
		m_Identifier = _Identifier;
	}
	
	public CEntityCharacter				m_Char;
	public int							m_Level;
	public System.Action<CSmallDragDialog.ACTION>	callback;
	
	/// <summary>
	/// Stays INVALID unless the caller sets a source type; EndDrag plays the horse drop sound only
	/// for ACTIONHORSE or HORSE.
	/// </summary>
	public CRTypes.ESlotType			m_SourceType = CRTypes.ESlotType.INVALID;
};

public class CSpawnStationaryParams
{
    public HarborMaster.CGarageEntity GarageEntity;
    public CEntityDescriptionStationary Description;
    /// <summary>
    /// Pos starts as SGridPos.Invalid until a caller sets a grid position.
    /// </summary>
    public SGridPos Pos = SGridPos.Invalid;

    public Action<CEntityGridObject, CSpawnStationaryParams> OnSuccess;
    public Action<CSpawnStationaryParams> OnAbort;

    public CSpawnStationaryParams()
    {

    }

    /// <summary>
    /// Both triggers do nothing when no callback is set; on success the callback also receives
    /// these parameters back.
    /// </summary>
    public void TriggerOnSuccess(CEntityGridObject _stationary)
    {
        if (OnSuccess != null)
        {
            OnSuccess(_stationary, this);
        }
    }

    public void TriggerOnAbort()
    {
        if (OnAbort != null)
        {
            OnAbort(this);
        }
    }
}

/// <summary>
/// Represents a combination set of two Special Properties into a new Special Property.<br></br>
/// E.g. EP_SWIM + EP_FLY Into EP_SWIM_AND_FLY
/// </summary>
public class CSpecialPropertyCombines
{
	private CRTypes.EHorseProperty m_eDst;
	private CRTypes.EHorseProperty[] m_eSrc = new CRTypes.EHorseProperty[2];
	
	public CSpecialPropertyCombines()
	{
	}
	
	/// <summary>
	/// All three properties must differ, otherwise GameConfigException is thrown before any field
	/// changes.
	/// </summary>
	public void Setup(CRTypes.EHorseProperty _src1, CRTypes.EHorseProperty _src2, CRTypes.EHorseProperty _dst)
	{
		if (_src1 == _src2)
			throw new GameConfigException("CSpecialPropertyCombines src1 & src2 match");
		
		if (_src1 == _dst)
			throw new GameConfigException("CSpecialPropertyCombines src1 & dst match");

		if (_src2 == _dst)
			throw new GameConfigException("CSpecialPropertyCombines src2 & dst match");
			
		m_eSrc[0] = _src1;
		m_eSrc[1] = _src2;
		m_eDst = _dst;
	}
	
	public bool IsCombineable(CRTypes.EHorseProperty _src1, CRTypes.EHorseProperty _src2)
	{
		// The pair matches in either order: after Setup(A, B, C), both IsCombineable(A, B) and
		// IsCombineable(B, A) return true.
		if ((
				(m_eSrc[0] == _src1) && 
				(m_eSrc[1] == _src2)
			)
			||
			( 
				(m_eSrc[0] == _src2) && 
				(m_eSrc[1] == _src1)
			)
		   )
		   return true;
		   
		return false;
	}
	
	public CRTypes.EHorseProperty GetDestProperty()
	{
		return m_eDst;
	}
}
