/*
 * Drives a panel that lists the player's non-foal horses and lets the player drag one onto a
 * building, either to fill a stable slot or to link the horse to a building's wish or training
 * action, depending on the assign mode in the parent window's parameters. OnActivate picks a GUI
 * mode, builds the condition and training panels, fills and sorts the horse list and puts HUD
 * slots on target buildings; OnDeactivate undoes each of these registrations. A drag starts in
 * OnUGuiButtonEvent by spawning a temporary copy of the horse, and OnDropHorse receives the drop.
 * The result then flows through OnHandleOverjumpResult, possibly a training purchase polled in
 * OnUpdate, and finally ApplyAction. The parent's animation state is the shared switch: most input
 * is ignored unless it is STATE_OPEN, and NotifyAnimStateChange reacts to each transition.
 */
using HarborMaster.KPI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


/// <summary>
/// ParentLogic casts with as, so if the parent logic is not a CCombinedGui it yields null, and
/// Params and AssignParams then throw a NullReferenceException on access.
/// </summary>
public class CCombinedGuiHorseMoveComponent : CGuiLogicComponent
{
	/// <summary>
	/// Root of the preferred-horse condition panel; InitConditionObject shows it only for a lodge
	/// destination with a human source.
	/// </summary>
	private UnityEngine.GameObject m_rootCondition;

	/// <summary>
	/// Root of the training panel; InitTrainingObject shows it only in the two training modes.
	/// </summary>
	private UnityEngine.GameObject m_rootTraining;


	/// <summary>
	/// Check marks for the level, attribute and bonus rows, in that index order as
	/// UpdatePreferdHorseCondition reads them; the entries stay null unless InitConditionObject
	/// builds the condition panel.
	/// </summary>
	private UnityEngine.UI.Image[] m_ImgConditionChecks = new UnityEngine.UI.Image[3];

	private UnityEngine.UI.Button m_OpenHorseShop;

	/// <summary>
	/// Each trigger change also resets the opposite trigger, so a stale OnShowPrefered or
	/// OnHidePrefered cannot fire after the state has moved on.
	/// </summary>
	private UnityEngine.Animator m_AnimationPrefHorse;

	/// <summary>
	/// Set to null on closing and on deactivation, which is why HandleHudSlotSelectedChar checks it
	/// for null and OnActivate creates a fresh list.
	/// </summary>
	private List<CBuildingHUDSlots> m_HudSlots = new List<CBuildingHUDSlots>();

	/// <summary>
	/// True only in the two training modes; a successful drop then goes through the purchase step
	/// before ApplyAction.
	/// </summary>
	private bool m_bAssignTraining;


	/// <summary>
	/// Entries in display order, rebuilt by SortEntryObjectsByDefault; ChangeSelectedHorse accepts
	/// only entries found here and otherwise falls back to the first one.
	/// </summary>
	private List<CCombinedHorseListEntry> m_SortedList = new List<CCombinedHorseListEntry>();

	private CAssignHorseSelectionFilter m_SelectionFilter = new CAssignHorseSelectionFilter();

	/// <summary>
	/// At most one drag copy exists: every path that ends or restarts a drag removes it from the
	/// entity list and sets this to null.
	/// </summary>
	private CEntityHorse m_DragCopy;

	/// <summary>
	/// The real horse behind the current selection or drag, kept in sync by the Selected setter and
	/// overwritten at BeginDrag; ApplyAction links this horse and the training KPI uses its uid.
	/// </summary>
	private CEntityCharacter m_DropedChar;

	/// <summary>
	/// Building of the last valid drop, compared with the destination building in ApplyAction.
	/// </summary>
	private CEntityStationaryWithSlots m_DropedOnBld;

	/// <summary>
	/// Filled at drop time in training modes and reset to an empty table once the buy dialog
	/// answers.
	/// </summary>
	private CResourceTable m_TrainingCost = new CResourceTable();

	private CCombinedHorseListEntry m_SelectedObject;

	private string m_szLogicRootName = "RootAdditionalHorseMove";

	private GameObject m_HelpTutorialGuestHorse;

	/// <summary>
	/// Mouse position when a horse button was pressed, used on release to tell a click from a drag.
	/// </summary>
	private UnityEngine.Vector3 m_vPointerDownPos = UnityEngine.Vector3.zero;

	private UnityEngine.UI.Button m_ShowHelpButton;

	/// <summary>
	/// Counted down once per OnUpdate; empty clicks are ignored until it reaches zero, and at zero
	/// the top sorted horse is selected. Starting at 4, the selection happens on the fourth update.
	/// </summary>
	private int m_InitialDelay = 4;

	public CCombinedGui ParentLogic
	{
		get
		{
			return GuiLogic as CCombinedGui;
		}
	}

	public CCombinedGuiParams Params
	{
		get
		{
			return ParentLogic.Params;
		}
	}

	public CAssignHorseParam AssignParams
	{
		get
		{
			return ParentLogic.Params.AssignHorseParam;
		}
	}

	public CCombinedGuiHorseMoveComponent()
		: base()
	{
	}



	protected override void OnInitGuiElements()
	{
		base.OnInitGuiElements();
		// Registered here and removed in OnDeinitGuiElements before the base call, the reverse of
		// this order.
		AddToQuicklinkCloseable(ParentLogic);
	}

	protected override void OnDeinitGuiElements()
	{
		RemoveFromQuicklinkCloseable(ParentLogic);
		base.OnDeinitGuiElements();
	}

	protected override void OnActivate()
	{
		base.OnActivate();
		
		// Personal horse and human handling stay off while the panel is active; OnDeactivate turns
		// them back on.
		CEntityPersonalHorseManager.DisableHorseHandling = true;
		CEntityPersonalHumanManager.DisableHumanHandling = true;		
		CSelectionManager.Instance.AddSelectionFilter(m_SelectionFilter);
		// Subscribed here and removed in OnDeactivate; the pair must stay matched or the handler
		// keeps firing after the panel is gone.
		CSelectionManager.Instance.onEmptyClick += OnEmptyClick;
		m_bAssignTraining = false;
		
		// Only the wish and stable modes set quick link targets; the training modes only change
		// the GUI mode and set the training flag.
		if (AssignParams.m_eMode == CAssignHorseParam.EMODE.ASSIGN_WISH)
		{
			CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.ASSIGN_COMBINEDWISH_HORSE);
			CQuickLinkHandler.Instance.InitTarget(AssignParams.m_DestinationBuilding, true);
		}
		else if (AssignParams.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_OPEN)
		{
			CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.ASSIGN_TRAINING_OPEN);
			m_bAssignTraining = true;
		}
		else if (AssignParams.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_CLOSED)
		{
			CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.ASSIGN_TRAINING_CLOSED);
			m_bAssignTraining = true;
		}
		else
		{
			CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.ASSIGN_HORSE_STABLE);
			CQuickLinkHandler.Instance.InitTargets(typeof(CEntityStable), true);
		}
		
		// InitGuiObjects must run first because InitHorses shows or hides m_OpenHorseShop, which
		// InitGuiObjects looks up.
		InitGuiObjects();		
		InitHorses();
		
		// A fresh list is needed because closing and deactivation set this field to null.
		m_HudSlots = new List<CBuildingHUDSlots>();
		CEntityManager.Instance.ForEachEntityOfType<CEntityStationaryWithSlots>(OnAddHudSlotOnDestBuilding);
		
		ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_OPEN);	
	}	

	protected override void OnDeactivate()
	{		
		CSelectionManager.Instance.RemoveSelectionFilter(m_SelectionFilter);
		CSelectionManager.Instance.onEmptyClick -= OnEmptyClick;

		// Unsubscribes the wish-changed handler from every listed horse so no horse keeps a
		// reference to this component.
		ParentLogic.ListComponent.ForeachListElement<CCombinedHorseListEntry>((CCombinedHorseListEntry _elem) => {
			CEntityHorse c = _elem.GetHorse();
			if (c != null)
				c.m_OnWishChanged -= OnHorseWishChanged;
		});

		CMainGUI.Instance.RemoveAllBuildingHUDSlots();		
		m_HudSlots = null;

		// Removes any drag copy still alive from an unfinished drag.
		if (m_DragCopy != null)
		{
			CEntityManager.Instance.RemoveFromEntityList(m_DragCopy);			
		}
		m_DragCopy = null;

		CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.DEFAULT);

		CEntityPersonalHorseManager.DisableHorseHandling = false;
		CEntityPersonalHumanManager.DisableHumanHandling = false;
		// The CombinedWish variants are reset as well, so the panel leaves with all four handling
		// flags off.
		CEntityPersonalHorseManager.DisableHorseHandlingCombinedWish = false;
		CEntityPersonalHumanManager.DisableHumanHandlingCombinedWish = false;

		base.OnDeactivate();
	}

	/// <summary>
	/// Closes the panel on a click that hit no entity, but only while fully open and after the
	/// initial delay, so a click in the first frames after opening does not close it again.
	/// </summary>
	public void OnEmptyClick(CEntity _entity)
	{
		if (ParentLogic.AnimHelper.CurState == CCombinedAnimHelper.eANIM_STATE.STATE_OPEN && _entity == null && m_InitialDelay <= 0)	
		{
			ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_CLOSING);
		}
	}

	/// <summary>
	/// Called for every slotted building; in wish and training modes only the destination building
	/// gets an action-horse HUD, in stable mode every stable gets a horse-slot HUD. With no
	/// destination building nothing is added in any mode.
	/// </summary>
	private void OnAddHudSlotOnDestBuilding(CEntity _entity)
	{
		if (!(_entity is CEntityStationaryWithSlots))	
			return;

		if (AssignParams.m_DestinationBuilding == null || _entity == null)		
			return;		

		if (AssignParams.m_eMode == CAssignHorseParam.EMODE.ASSIGN_WISH ||
			AssignParams.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_OPEN ||
			AssignParams.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_CLOSED)
		{	
			// Buildings are matched by uid, not by reference.
			if (_entity.uid != AssignParams.m_DestinationBuilding.uid)
				return;

			CBuildingHUDSlotsParam hudParam = new CBuildingHUDSlotsParam();
			hudParam.m_SourceType = CRTypes.ESlotType.ACTIONHORSE;
			hudParam.m_SourceCharacter = null;
			hudParam.m_DestinationBuilding = _entity as CEntityStationaryWithSlots;
			CBuildingHUDSlots hud = CMainGUI.Instance.AddBuildingHUDSlots(hudParam);
			if (hud != null)
			{
				m_HudSlots.Add(hud);
			}
		}
		else if (AssignParams.m_eMode == CAssignHorseParam.EMODE.ASSIGN_STABLE)
		{
			if (!(_entity is CEntityStable))			
				return;			

			CBuildingHUDSlotsParam hudParam = new CBuildingHUDSlotsParam();
			hudParam.m_SourceType = CRTypes.ESlotType.HORSE;
			hudParam.m_SourceCharacter = null;
			hudParam.m_DestinationBuilding = _entity as CEntityStationaryWithSlots;
			CBuildingHUDSlots hud = CMainGUI.Instance.AddBuildingHUDSlots(hudParam);
			if (hud != null)
			{
				m_HudSlots.Add(hud);
			}
		}
	}


	/// <summary>
	/// Re-sorts the list after a character wish changed and re-applies the current selection; a
	/// null wish does nothing. Since the sorted list is rebuilt from all entries, the selection is
	/// kept while its entry is still listed.
	/// </summary>
	public void NotifyCharWishChanged(CCharacterWish _charWish)
	{
		if (_charWish == null)
		{
			return;	
		}

		m_SortedList.Clear();
		ParentLogic.ListComponent.LayoutList();
		SortEntryObjectsByDefault();

		ChangeSelectedHorse(Selected);
	}

	/// <summary>
	/// Subscribed per horse in InitHorses; refreshes the training cost only on the entry whose
	/// horse owns the changed wish.
	/// </summary>
	private void OnHorseWishChanged(CCharacterWish _wish)
	{
		ParentLogic.ListComponent.ForeachListElement<CCombinedHorseListEntry>((CCombinedHorseListEntry _elem) => {
			if (_elem.GetHorse() != null && _elem.GetHorse() == _wish.Char)			
				_elem.UpdateTraingCost();			
		});	
	}

	/// <summary>
	/// An invalid drop reopens the panel, points the HUD slots back at the selected horse and
	/// removes the drag copy. A valid drop must report either m_DropedChar or the drag copy,
	/// otherwise it throws; from then on m_DropedChar, not _char, is the horse acted on.
	/// </summary>
	public void OnDropHorse(CEntityCharacter _char, CEntityStationaryWithSlots _bld, bool bValidDrop)
	{
		if (!bValidDrop)
		{
			ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_OPEN);
			HandleHudSlotSelectedChar(null);

			if (m_DragCopy != null)
			{
				CEntityManager.Instance.RemoveFromEntityList(m_DragCopy);
			}
			m_DragCopy = null;
			return;
		}


		// The cast to object makes this a plain reference test that bypasses any overloaded ==
		// operator. A drop reporting the drag copy passes: the first test is true, but _char
		// equals m_DragCopy, so nothing is thrown.
		if (_char != m_DropedChar || (object)_char == null)
		{
			if (_char != m_DragCopy || m_DragCopy == null)
			{
				throw new GameConfigException("Invalid Horse Drop in AssignHorseDialog");
			}
		}

		CEntityPersonal.AbortTaskForEntity(m_DropedChar);
		
		m_DropedOnBld = _bld;
		if (m_bAssignTraining)
		{
			m_TrainingCost = ((m_DropedChar as CEntityHorse).CalcTrainingCost());
		}

		// When the entry shows running mode, the horse must first resolve its current action and
		// OnHandleOverjumpResult runs as the callback; otherwise it runs at once with true.
		if (CheckHorseRunningMode(m_DropedChar as CEntityHorse))
		{
			m_DropedChar.HandleOverjumpWishOrFinishCurrentAction(OnHandleOverjumpResult);
		}
		else
		{
			OnHandleOverjumpResult(true);
		}
	}


	/// <summary>
	/// Hides the help and shop buttons, then builds the condition and training panels. The
	/// condition tutorial opens only on the first activation with a visible condition panel,
	/// because the quest trigger is recorded right after showing it.
	/// </summary>
	private void InitGuiObjects()
	{
		m_ShowHelpButton = this.FindElement<UnityEngine.UI.Button>("btn_BreedingTut");
		m_ShowHelpButton.interactable = false;
		m_ShowHelpButton.gameObject.SetActive(false);

		m_OpenHorseShop = this.FindElement<UnityEngine.UI.Button>("btn_BuyHorse");
		m_OpenHorseShop.gameObject.SetActive(false);

		m_HelpTutorialGuestHorse = FindTransformInLogicsParent(m_szLogicRootName, "ConditionsTutorial").gameObject;
		m_HelpTutorialGuestHorse.SetActive(false);

		InitConditionObject();
		InitTrainingObject();

		// activeInHierarchy reflects what InitConditionObject just decided, so the two init calls
		// must come first.
		if (m_rootCondition.activeInHierarchy)
		{
			bool bTriggered = CQuestTriggers.Instance.CheckTriggered("ShowGUI\\HideAssignHorseTutorial");
			if (!bTriggered)
			{
				m_HelpTutorialGuestHorse.SetActive(true);
				CQuestTriggers.Instance.TriggerAbs("ShowGUI\\HideAssignHorseTutorial", 1);				
			}
		}
	}

	/// <summary>
	/// Fills up to three condition rows from the source human's preferred horse: row 0 holds the
	/// level, row 1 the main attribute, and row 2 the bonus. bTypeInitialised marks a row as used,
	/// and each later check in the row requires it false, so a row shows only its first matching
	/// item. Rows left unused are hidden at the end.
	/// </summary>
	private void InitConditionObject()
	{
		m_rootCondition = FindTransformInLogicsParent(m_szLogicRootName, "HorseMoveConditions").gameObject;
		m_AnimationPrefHorse = m_rootCondition.GetComponent<Animator>();
        m_AnimationPrefHorse.ResetTrigger("OnShowPrefered");
        m_AnimationPrefHorse.SetTrigger("OnHidePrefered");

		if (AssignParams.m_DestinationBuilding is CEntityLodge && AssignParams.m_SourceCharacter is CEntityHuman)
		{
			m_rootCondition.SetActive(true);
			//set default filter vals			
			CPreferdHorse filterParams = (AssignParams.m_SourceCharacter as CEntityHuman).GetPreferedHorse();

			bool bTypeInitialised = false;
			bool bAttribInitialised = false;
			bool bRaceInitialised = false;
			bool bGenderInitialised = false;
			bool bAgeInitialised = false;
			
			int iPropsShown = 0;
			int iAttribsShown = 0;

			bool bFirstImage = false;

			for (int i = 0; i < m_ImgConditionChecks.Length; i++)
			{
				bTypeInitialised = false;
                GameObject condition = null;
                if (i < 2)
                {
                    condition = CUnityUtils.FindScript<RectTransform>(m_rootCondition, "Condition_" + (i + 1)).gameObject;
                }
                else
                {
                    condition = CUnityUtils.FindScript<RectTransform>(m_rootCondition, "Bonus").gameObject;
                }
                m_ImgConditionChecks[i] = CUnityUtils.FindScript<Image>(condition.gameObject, "img_Check");
                m_ImgConditionChecks[i].gameObject.SetActive(false);

				//check LVL stuff
				Image imgBGLVL = CUnityUtils.FindScript<Image>(condition.gameObject, "BG_LVL");
				Text txtBGLVL = CUnityUtils.FindScript<Text>(imgBGLVL.gameObject, "txt_LVL");
				imgBGLVL.gameObject.SetActive(false);
				// bFirstImage becomes true on row 0 in both branches, so the level can only appear
				// in row 0. Row 0 counts as used even when the level is 0 or less.
				if (!bTypeInitialised && !bFirstImage && filterParams.iLevel > 0)
				{
					imgBGLVL.gameObject.SetActive(true);
					txtBGLVL.text = filterParams.iLevel.ToString();
					bFirstImage = true;
					bTypeInitialised = true;
				}	
				else if (i == 0)
				{
					bFirstImage = true;
					bTypeInitialised = true;
				}


				//search for the right attributes to display				
				for (int j = 0; j < CHorseParamManager.GetNumAttributes(); j++)
				{
					GameObject goAttribute = CUnityUtils.FindTransform(condition.transform, "Cond_Attrib_" + (j + 1)).gameObject;
				    Image imgMainAttrib = CUnityUtils.FindScript<Image>(goAttribute.gameObject, "Square_HauptAttribute");
					Text textAttribValue = CUnityUtils.FindScript<Text>(goAttribute.gameObject, "txt_SKILL");
					goAttribute.SetActive(false);
					if (!bTypeInitialised && !bAttribInitialised && (int)filterParams.eAttribProperty != 0)
					{						
						foreach (Enum it in Enum.GetValues(typeof (CRTypes.EHorseProperty)))
						{
							// The enum value 15 itself is skipped; any other value must share a
							// bit with 15, equal the preferred attribute and map to column j.
							if (Convert.ToInt32(it) == 15) /// skip first
							{									
								continue;
							}
							else if ((Convert.ToInt32(it) &15) > 0 && (CRTypes.EHorseProperty)it == filterParams.eAttribProperty
								&& CHorseParamManager.GetAttributeIdx((CRTypes.EHorseProperty)it) == j)
							{
								goAttribute.SetActive(true);
								imgMainAttrib.gameObject.SetActive(false);

								textAttribValue.text = filterParams.iAttribValue.ToString();
								bAttribInitialised = true;
								bTypeInitialised = true;									
							}

						}
					}
					else if (i == 1)
					{
						bAttribInitialised = true;
						bTypeInitialised = true;
					}
				}
				//display sex
				GameObject goGender = CUnityUtils.FindTransform(condition.transform, "Gender").gameObject;
				CUGuiImageSwitcher genderSwitcher = goGender.GetComponentInChildren<CUGuiImageSwitcher>();
				goGender.SetActive(false);
				// Gender, then age, then property: each can show only if nothing earlier in this
				// row did, and the per-item flags keep each from showing in more than one row.
				if (!bTypeInitialised && !bGenderInitialised && filterParams.iGender >= 0)
				{
					goGender.SetActive(true);
					genderSwitcher.SwitchImage(filterParams.iGender);
					bGenderInitialised = true;
					bTypeInitialised = true;
				}
				//display age
				GameObject goAge = CUnityUtils.FindTransform(condition.transform, "Age").gameObject;
				CUGuiImageSwitcher ageSwitcher = goAge.GetComponentInChildren<CUGuiImageSwitcher>();
				goAge.SetActive(false);
				if (!bTypeInitialised && !bAgeInitialised && filterParams.iAgeGroup >= 0)
				{
					goAge.SetActive(true);
					ageSwitcher.SwitchImage(filterParams.iAgeGroup);
					bAgeInitialised = true;
					bTypeInitialised = true;
				}

				//merge skill and property
				GameObject goSkill = CUnityUtils.FindScript<RectTransform>(condition, "Skill").gameObject;
				CUGuiImageSwitcher skillSwitcher = goSkill.GetComponentInChildren<CUGuiImageSwitcher>();
				goSkill.SetActive(false);            
				int iFilterProperty = filterParams.uiProperty & (int)(CRTypes.EHorseProperty.MASK_PROPERTY); //remove attributes from filter
				// iPropsShown collects property bits already displayed. With property bits 0b0110
				// and 0b0010 already shown, iProp is 0b0100.
				int iProp = iFilterProperty & ~iPropsShown; // remove already shown
				// Inside the loop every matching property is added to iPropsShown and switches the
				// same image, so the last matching enum value decides which icon is shown.
				if (!bTypeInitialised && iProp != 0)
				{
					foreach (Enum it in Enum.GetValues(typeof(CRTypes.EHorseProperty)))
					{
						if (Convert.ToInt32(it) == (int)(CRTypes.EHorseProperty.MASK_PROPERTY)) /// skip first
						{
							continue;
						}
						else if ((Convert.ToInt32(it) & (int)CRTypes.EHorseProperty.MASK_PROPERTY) > 0 && (iProp&Convert.ToInt32(it)) != 0 )
						{
							goSkill.SetActive(true);
							skillSwitcher.SwitchImage(CHorseParamManager.GetPropertyIdx((CRTypes.EHorseProperty)it));

							iPropsShown |= Convert.ToInt32(it);
							bTypeInitialised = true;
						}
					}
				}
				//display all shown attributes
				int iFilterAttribute = filterParams.uiProperty & (int)(CRTypes.EHorseProperty.MASK_ATTRIBUTE); //remove properties from filter
				int iAttr = iFilterAttribute & ~iAttribsShown; // remove already shown
				
				// Attribute markers are drawn only in the bonus row, with "-" in place of a value;
				// this block does not test bTypeInitialised, so the markers can appear beside a
				// gender, age or property icon.
				if (i >= 2)
				{
					for (int j = 0; j < CHorseParamManager.GetNumAttributes(); j++)
					{
						GameObject goAttribute = CUnityUtils.FindTransform(condition.transform, "Cond_Attrib_" + (j + 1)).gameObject;
						Image imgMainAttrib = CUnityUtils.FindScript<Image>(goAttribute.gameObject, "Square_HauptAttribute");
						Text textAttribValue = CUnityUtils.FindScript<Text>(goAttribute.gameObject, "txt_SKILL");
						goAttribute.SetActive(false);

						foreach (Enum it in Enum.GetValues(typeof(CRTypes.EHorseProperty)))
						{
							if (Convert.ToInt32(it) == (int)(CRTypes.EHorseProperty.MASK_ATTRIBUTE)) /// skip first
							{
								continue;
							}
							else if ((Convert.ToInt32(it) & (int)CRTypes.EHorseProperty.MASK_ATTRIBUTE) > 0 && (iAttr & Convert.ToInt32(it)) != 0 
								&& CHorseParamManager.GetAttributeIdx((CRTypes.EHorseProperty)it) == j)
							{
								goAttribute.SetActive(true);								
								imgMainAttrib.gameObject.SetActive(true);

								textAttribValue.text = "-";

								iAttribsShown |= Convert.ToInt32(it);
								bTypeInitialised = true;
							}

						}
					}
				}

				//display race
				GameObject racePoly = CUnityUtils.FindTransform(condition.transform, "RASSE").gameObject;
				Text typeText = CUnityUtils.FindScript<Text>(condition, "txt_RASSE");
				racePoly.SetActive(false);
				// The race appears only when nothing else took this row; bRaceInitialised is set
				// even when no description exists, so the race is tried only once.
				if (!bTypeInitialised && !bRaceInitialised && filterParams.eType != CRTypes.EHorseType.NONE)
				{
					CEntityDescriptionCharacter desc = CDescriptionRegistry.Instance.GetHorseDescriptionByType(filterParams.eType);
					if (desc != null)
					{
						typeText.text = CDralaviaLocaManager.GetInstance().Get(desc.m_LocaId);
						racePoly.SetActive(true);
						bTypeInitialised = true;
					}
					else
					{
						racePoly.SetActive(false);
					}

					bRaceInitialised = true;
				}

				// Rows where nothing was marked as used are hidden.
				condition.SetActive(bTypeInitialised);
            }
		}
		else
		{
			m_rootCondition.SetActive(false);
		}

	}	

	/// <summary>
	/// Creates a throwaway training entity of the matching kind only to ask it for its trainable
	/// values. In each Training_n row only the attribute column of that value is active; if
	/// trainable value 0 maps to attribute index 2, only Train_Attrib_3 in Training_1 stays
	/// visible.
	/// </summary>
	private void InitTrainingObject()
	{
		m_rootTraining = FindTransformInLogicsParent(m_szLogicRootName, "HorseMoveTraining").gameObject;
		CEntityTraining train = null;

		if (AssignParams.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_OPEN)
		{
			train = new CEntityTrainingOpen();
		}
		else if (AssignParams.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_CLOSED)
		{
			train = new CEntityTrainingClosed();
		}

		if (train != null)
		{
			m_rootTraining.SetActive(true);
			for (int i = 0; i < train.GetNumTrainableValues(); i++)
			{
				GameObject trainValue = CUnityUtils.FindTransform(m_rootTraining.transform, "Training_" + (i + 1).ToString()).gameObject;
				for (int j = 0; j < CHorseParamManager.GetNumAttributes(); j++)
				{
					GameObject goAttribute = CUnityUtils.FindTransform(trainValue.transform, "Train_Attrib_" + (j + 1)).
						gameObject;
					goAttribute.SetActive(j == CHorseParamManager.GetAttributeIdx(train.GetTrainableAttrib(i)));
				}
			}
		}
		else
		{
			m_rootTraining.SetActive(false);
		}
	}



	/// <summary>
	/// Unsubscribes the horses of the old list before clearing it, so re-running this does not
	/// subscribe a horse twice. Foals are left out, and the shop button appears only when no other
	/// horse exists.
	/// </summary>
	private void InitHorses()
	{
		//deregister horses
		ParentLogic.ListComponent.ForeachListElement<CCombinedHorseListEntry>((CCombinedHorseListEntry _elem) => {
			CEntityHorse c = _elem.GetHorse();
			if (c != null)			
				c.m_OnWishChanged -= OnHorseWishChanged;			
		});
		

		ParentLogic.ListComponent.ClearList();
		m_SortedList.Clear();

		List<CEntityHorse> CharList = new List<CEntityHorse>();
		CCharacterManager.Instance.ForeachCharacter(delegate(CEntityHorse horse)
		{	
			if (!horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FOAL))
				CharList.Add(horse);				
		}
		);

		if (CharList.Count == 0)
		{
			m_OpenHorseShop.gameObject.SetActive(true);
		}
		else
		{
			m_OpenHorseShop.gameObject.SetActive(false);
		}

		int iIdx = 0;
		foreach (CEntityHorse p in CharList)
		{
			CEntityDescriptionCharacter desc = p.DescriptionContainer.Description as CEntityDescriptionCharacter;

			CHorseEntryParam param = new CHorseEntryParam();
			param.InitForAssign(p, AssignParams);
			CCombinedHorseListEntry entry = ParentLogic.ListComponent.AddListElement<CCombinedHorseListEntry>(param) as CCombinedHorseListEntry;		
		
			//register horses
			if (entry != null)
			{
				entry.GetHorse().m_OnWishChanged += OnHorseWishChanged;			
			
				// Entries are interactable but do not drag themselves; dragging starts from the
				// BeginDrag event handled in this class.
				entry.ChangeDragHandleMode(CCombinedHorseListEntry.EDRAGHANDLEMODE.ModeNoDragButInteractable);
			}
			iIdx++;
		}

		// Layout must come before sorting, because the sort reads the laid-out positions and hands
		// them out again in sorted order.
		ParentLogic.ListComponent.LayoutList();
		SortEntryObjectsByDefault();
	}

	/// <summary>
	/// Besides the initial delay, this polls STATE_INTERNAL_STATE_1, which OnHandleOverjumpResult
	/// enters after a valid training drop. Once no training dialog is being created or running, the
	/// state moves to half-open, so the buy chain starts only once, and the answer goes to
	/// OnTrainingBuyResult.
	/// </summary>
	public override void OnUpdate()
	{
		if (m_InitialDelay > 0)
		{
			m_InitialDelay--;
			if (m_InitialDelay <= 0)
			{
				m_InitialDelay = 0;
				ChangeSelectedHorse(null);
			}
			
		}

		CCombinedAnimHelper.eANIM_STATE animState = ParentLogic.AnimHelper.CurState;

		switch (animState)
		{
			case CCombinedAnimHelper.eANIM_STATE.STATE_INTERNAL_STATE_1:
				//wait until dialog gets opened/already open => handle result manually => dont want to change gui state just yet...
				if (!(CLogicManager.Instance.IsLogicInCreation<CTrainingDialog>() || CLogicManager.Instance.GetLogic<CTrainingDialog>() != null))
				{
					ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_HALF_OPEN);
					CDialogHelper.HandleBuyChain(CDialogHelper.eBUYCHAIN_PREASK_METHOD.NO_ASK, 
						803120, -1, m_TrainingCost, null, 
						new CDialogResultDelegate(OnTrainingBuyResult));
				}
				break;
		}

		base.OnUpdate();
	}
	
	/// <summary>
	/// Hides every check mark, then shows each one whose preference test passes for the selected
	/// horse. Null entries are skipped because the array is filled only when the condition panel is
	/// built.
	/// </summary>
	public void UpdatePreferdHorseCondition()
	{
		//reset exclamation marks
		foreach (UnityEngine.UI.Image img in m_ImgConditionChecks)
		{
			if (img != null)
			{
				img.gameObject.SetActive(false);
			}
		}

		if (AssignParams.m_SourceCharacter is CEntityHuman && Selected != null)
		{
			CPreferdHorse pref = (AssignParams.m_SourceCharacter as CEntityHuman).GetPreferedHorse();
			if (pref != null && Selected.GetHorse() != null)
			{
				if (m_ImgConditionChecks[0] != null)
				{
					m_ImgConditionChecks[0].gameObject.SetActive(pref.CheckPoropertyLevel(Selected.GetHorse()).IsSuccessed);
				}
				if (m_ImgConditionChecks[1] != null)
				{
					m_ImgConditionChecks[1].gameObject.SetActive(pref.CheckPoropertyAttribute(Selected.GetHorse()).IsSuccessed);
				}
				if (m_ImgConditionChecks[2] != null)
				{
					m_ImgConditionChecks[2].gameObject.SetActive(pref.CheckPoropertyBonus(Selected.GetHorse()).IsSuccessed);
				}
			}
		}
	}

	/// <summary>
	/// Accepts _selected only when it is in m_SortedList; otherwise the first sorted entry wins, or
	/// null if the list is empty. Passing null, as OnUpdate does, selects the top of the sort.
	/// </summary>
	public void ChangeSelectedHorse(CCombinedHorseListEntry _selected)
	{
		//only select visible ones...
		bool bSelectedFound = false;
		CCombinedHorseListEntry topElement = null;
		foreach (CCombinedHorseListEntry elem in m_SortedList)
		{
			if (elem == _selected)
			{
				bSelectedFound = true;
			}
			if (topElement == null)
			{
				topElement = elem;
			}

		}

		if (!bSelectedFound)
		{
			Selected = topElement;
		}
		else
		{
			Selected = _selected;
		}
		

		UpdatePreferdHorseCondition();

		//set selcted in list component
		ParentLogic.ListComponent.SetSelected(Selected);
	}

	/// <summary>
	/// Setting the selection also sets m_DropedChar to its horse, or to null, and points the HUD
	/// slots at the new selection.
	/// </summary>
	private CCombinedHorseListEntry Selected
	{
		get
		{
			return m_SelectedObject;
		}
		set
		{
			m_SelectedObject = value;
			if (m_SelectedObject == null)
			{
				m_DropedChar = null;
			}
			else
			{
				m_DropedChar = Selected.GetHorse();
			}

			HandleHudSlotSelectedChar(null);
		}
	}

	/// <summary>
	/// With a horse, the HUD slots get it as action target in wish and training modes or as slot
	/// target in stable mode. With null, the selected horse is used through a call with that horse,
	/// which ends the recursion at one level, or the slots are cleared.
	/// </summary>
	private void HandleHudSlotSelectedChar(CEntityHorse _horse)
	{
		if (m_HudSlots != null)
		{
			foreach (CBuildingHUDSlots hud in m_HudSlots)
			{
				if (_horse != null)
				{
					if (AssignParams.m_eMode == CAssignHorseParam.EMODE.ASSIGN_WISH ||
						AssignParams.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_OPEN ||
						AssignParams.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_CLOSED)
					{
						hud.ChangeDestinationCharAction(_horse);
					}
					else if (AssignParams.m_eMode == CAssignHorseParam.EMODE.ASSIGN_STABLE)
					{
						hud.ChangeDestinationChar(_horse);
					}
				}
				else //assign selected
				{
					if (m_SelectedObject != null)
					{
						HandleHudSlotSelectedChar(m_SelectedObject.GetHorse());
					}
					else
					{
						hud.ChangeDestinationChar(null);
					}
				}
			}
		}
	}

	public override void OnUGuiButtonPressed(UnityEngine.UI.Selectable _Button, string _EventIdentifier)
	{		
		base.OnUGuiButtonPressed(_Button, _EventIdentifier);

		if (_EventIdentifier.StartsWith(CCombinedHorseListEntry.HorsePrefix))
		{
			// Only presses on horse buttons record the position that OnUGuiButtonReleased compares
			// against.
			m_vPointerDownPos = UnityEngine.Input.mousePosition;			
		}
	}

	public override void OnUGuiButtonReleased(UnityEngine.UI.Selectable _Button, string _EventIdentifier)
	{		
		base.OnUGuiButtonReleased(_Button, _EventIdentifier);
		if (_EventIdentifier.StartsWith(CCombinedHorseListEntry.HorsePrefix))
		{
			// A move of more than 10 pixels counts as a drag, so the release is not handled as a
			// click. A press at (100,100) released at (106,108) moves exactly 10 and still counts
			// as a click.
			if ((UnityEngine.Input.mousePosition - m_vPointerDownPos).magnitude > 10f) 
			{				
				return;
			}
		}
		HandleButtonInput(_Button, _EventIdentifier);
	}

	public override void OnUGuiButtonEvent(EventTriggerType _EventType, UnityEngine.UI.Selectable _Button, string _EventIdentifier)
	{		
		base.OnUGuiButtonEvent(_EventType, _Button, _EventIdentifier);
		switch (_EventType)
		{
			case EventTriggerType.BeginDrag:
				// The text between the first and second underscore of the identifier is parsed as
				// the horse uid; text that is not a number makes Convert.ToInt32 throw.
				if (_Button.interactable && _EventIdentifier.StartsWith(CCombinedHorseListEntry.HorsePrefix) && ParentLogic.AnimHelper.CurState == CCombinedAnimHelper.eANIM_STATE.STATE_OPEN)
				{
					int iId = Convert.ToInt32(_EventIdentifier.Split('_')[1]);

					ParentLogic.ListComponent.ForeachListElement<CCombinedHorseListEntry>((CCombinedHorseListEntry _elem) => {
						if (_elem.MainButton == _Button && _Button != null)						
							ChangeSelectedHorse(_elem);	
					});
					

					//select clicked					
					CEntityHorse ent = CEntityManager.Instance.GetEntityByUID(iId) as CEntityHorse;
					if (ent != null)
					{
						if (m_DragCopy != null)
						{
							CEntityManager.Instance.RemoveFromEntityList(m_DragCopy);							
						}
						m_DragCopy = null;
						// The copy gets the same properties and outfit and is marked as the drag
						// copy of the real horse. The selection manager drags the copy, while
						// m_DropedChar keeps the real horse.
						m_DragCopy = CEntityFactory.Instance.CreateCharacterTemporary(ent.DescriptionContainer.CharacterDescription, null) as CEntityHorse;
						m_DragCopy.InitProperties(ent.GetProperty());
						m_DragCopy.SetOutfit(ent.GetOutfit());
						m_DragCopy.VisualCharacter.name = "DragCopy_" + ent.uid.ToString();

						m_DragCopy.SetIsDragCopy(true, ent);

						m_DropedChar = ent;

						// The panel drops to half-open, and the selection filter lets the copy
						// through, before the drag begins; the HUD slots then show the dragged
						// horse.
						ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_HALF_OPEN);
						m_SelectionFilter.m_objFilter = m_DragCopy;
						CHorseFarmCamera.ClearScrollPrevented();
						CSelectionManager.Instance.SelectEntity(m_DragCopy, true);
						CSelectionManager.Instance.BeginDrag(true);
						HandleHudSlotSelectedChar(ent);
					}
				}
				break;
		}
	}

	/// <summary>
	/// Every branch acts only while the panel is fully open. Once the first-breed trigger is set,
	/// the buy button closes the panel and shows an error message; before that it opens the
	/// combined GUI in horse shop mode.
	/// </summary>
	private void HandleButtonInput(UnityEngine.UI.Selectable _Button, string _EventIdentifier)
	{
		if (_EventIdentifier.StartsWith(CCombinedHorseListEntry.HorsePrefix) && ParentLogic.AnimHelper.CurState == CCombinedAnimHelper.eANIM_STATE.STATE_OPEN)
		{
			ParentLogic.ListComponent.ForeachListElement<CCombinedHorseListEntry>((CCombinedHorseListEntry _elem) => {
				if (_elem.MainButton == _Button && _Button != null)					
					ChangeSelectedHorse(_elem);								
			});
		}
		else if (_EventIdentifier == "btn_BuyHorse" && ParentLogic.AnimHelper.CurState == CCombinedAnimHelper.eANIM_STATE.STATE_OPEN)
		{
			if (CQuestTriggers.Instance.CheckTriggered("ShowGUI\\FirstBreed"))
			{
				ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_CLOSING);

				CMessageHUDObject msgStruct = new CMessageHUDObject();
				msgStruct.Style = MessageHUDStyle.MessageBoxError;
				msgStruct.Type = MessageHUDType.INSTANT;
				msgStruct.DisplayTime = 3;
				msgStruct.Message = CDralaviaLocaManager.GetInstance().Get(40105);			
				CMessageHUD.Instance.DisplayMessage(msgStruct);				
			}
			else
			{
				CCombinedGuiParams para = new CCombinedGuiParams();
				para.InitOpenHorseShop(false);
				CCombinedGui.OpenCombinedGui(para);
			}
		}
		else if (_EventIdentifier == "btn_BreedingTut" && ParentLogic.AnimHelper.CurState == CCombinedAnimHelper.eANIM_STATE.STATE_OPEN)
		{
			m_HelpTutorialGuestHorse.SetActive(true);
		}
		else if (_EventIdentifier == "BtnCloseTutorial" && ParentLogic.AnimHelper.CurState == CCombinedAnimHelper.eANIM_STATE.STATE_OPEN)
		{
			m_HelpTutorialGuestHorse.SetActive(false);
		}
	}


	/// <summary>
	/// Records positions in list order, sorts, then assigns the positions in sorted order. With
	/// entries at y 0, -100 and -200, an entry that sorts first moves to y 0. Each entry is updated
	/// first, so the flags the sort reads are current.
	/// </summary>
	public void SortEntryObjectsByDefault()
	{				
		m_SortedList.Clear();
		List<UnityEngine.Vector3> posList = new List<UnityEngine.Vector3>(ParentLogic.ListComponent.ListCount());
		ParentLogic.ListComponent.ForeachListElement<CCombinedHorseListEntry>((CCombinedHorseListEntry _elem) => {
			posList.Add(_elem.RootElement.localPosition);
			m_SortedList.Add(_elem);
			_elem.Update();
		});
		

		m_SortedList.Sort(SortAssignHorseObjectByDefault);

		int iIdx = 0;		
		foreach (CCombinedHorseListEntry elem in m_SortedList)
		{
			elem.RootElement.transform.localPosition = posList[iIdx];
			iIdx++;
		}
	}

	/// <summary>
	/// Ascending order: free entries before blocked ones, entries without running mode before those
	/// with it, higher level first, then lower EntityId. For levels 5 (a) and 3 (b), 3 - 5 = -2, so
	/// a comes first.
	/// </summary>
	private static int SortAssignHorseObjectByDefault(CCombinedHorseListEntry a, CCombinedHorseListEntry b)
	{		
		int iABlock = a.IsBlock ? 1 : 0;
		int iBBlock = b.IsBlock ? 1 : 0;

		int iAWish = a.IsWishActive ? 1 : 0;
		int iBWish = b.IsWishActive ? 1 : 0;

		int iARunning = a.IsRunningModeShown ? 1 : 0;
		int iBRunning = b.IsRunningModeShown ? 1 : 0;
							
		int iSBlock = iABlock - iBBlock;
		if (iSBlock != 0)
		{			
			return iSBlock;
		}
		int iSRunning = iARunning - iBRunning;
		if (iSRunning != 0)
		{
			return iSRunning;
		}
		int iSorted = b.GetHorseLevel() - a.GetHorseLevel();
		if (iSorted != 0)
		{
			return iSorted;
		}
		return a.GetHorse().EntityId - b.GetHorse().EntityId;
	}

	/// <summary>
	/// In training modes a successful result waits in STATE_INTERNAL_STATE_1 for the purchase
	/// driven by OnUpdate; every other result goes straight to ApplyAction.
	/// </summary>
	public void OnHandleOverjumpResult(bool _result)
	{
		if (_result && m_bAssignTraining)
		{			
			ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_INTERNAL_STATE_1);
		}
		else
		{
			ApplyAction(_result);
		}
	}

	public void OnTrainingBuyResult(CDialogResult _result)
	{
		if (_result.m_bOk)
		{
			// Consumes the cost table carried by the dialog parameters, not m_TrainingCost, and
			// books it as a training KPI for the dropped horse.
			CPlayerManager.Instance.ConsumeResources((_result.m_DialogParams as CBuyDialogParams).m_CostTable, new HarborMaster.KPI.CResourceKPI(HarborMaster.KPI.EKPIReason.REASON_TRAINING, m_DropedChar.uid, m_DropedChar.typeId));
			m_TrainingCost = new CResourceTable();
			ApplyAction(true);
		}
		else
		{
			m_TrainingCost = new CResourceTable();
			ApplyAction(false);			
		}
	}

	/// <summary>
	/// Always removes the drag copy first. On failure the panel reopens with HUD slots on the
	/// selection. On success, stable GUI modes simply reopen the panel. Other modes link the horse
	/// to the destination building's wish, but only when the drop landed on that building;
	/// otherwise the panel reopens.
	/// </summary>
	public void ApplyAction(bool _result)
	{
        
        CDralaviaDebug.LogError("APPLY ACTION: " + _result);
        if (m_DragCopy != null)
		{
			CEntityManager.Instance.RemoveFromEntityList(m_DragCopy);			
		}
		m_DragCopy = null;

		if (_result)
		{
			if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_HORSE_STABLE ||
				CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_HORSE_STABLE ||
				CGuiHandler.Instance.Mode == CGuiHandler.MODE.ASSIGN_FOAL_STABLE ||
				CGuiHandler.Instance.Mode == CGuiHandler.MODE.DRAG_FOAL_STABLE)
			{
				ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_OPEN);
				HandleHudSlotSelectedChar(null);
			}
			else if (m_DropedChar != null && m_DropedOnBld != null && m_DropedOnBld == AssignParams.m_DestinationBuilding)
			{
				AssignParams.m_WishLink.HorseId = m_DropedChar.uid;
				AssignParams.m_WishLink.BuildingId = AssignParams.m_DestinationBuilding.uid;				
				m_DropedOnBld.LinkBuildingWishAction(AssignParams.m_WishLink);

				// While a training dialog is being created, the panel jumps straight to
				// STATE_CLOSED instead of animating, and the dialog's creation command is kept
				// last.
				if (CLogicManager.Instance.IsLogicInCreation<CTrainingDialog>())
				{					
					CDralaviaDebug.LogError("TRAINING LOGIC IS IN CREATION!");
					ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_CLOSED);
					CLogicManager.Instance.EnsureLastLogicCommand<CTrainingDialog>();
				}
				else
				{
	                if (CLogicManager.Instance.GetLogic<CTrainingDialog>() != null)
	                {
		                throw new GameConfigException("TRAINING LOGIC IS RUNNING - Cant close Combined Gui!");
	                }
					ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_CLOSING);
				}
			}
			else
			{
				CDralaviaDebug.LogError("INVALID DROP DETECTED (char or building does not match :( )");
				ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_OPEN);
				HandleHudSlotSelectedChar(null);
			}
		}
		else
		{
			ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_OPEN);
			HandleHudSlotSelectedChar(null);
		}
	}

	/// <summary>
	/// STATE_OPEN restores the GUI mode and training flag as OnActivate does and, in wish and
	/// training modes, moves the camera to the destination building. STATE_CLOSING hides the
	/// preference animation and removes the HUD slots, and STATE_HALF_OPEN shows the preference
	/// animation.
	/// </summary>
	public void NotifyAnimStateChange(CCombinedAnimHelper.eANIM_STATE _newState)
	{
		switch (_newState)
		{
			case CCombinedAnimHelper.eANIM_STATE.STATE_CLOSED:
				CQuickLinkHandler.Instance.ClearTarget();
				// The window clears its list before this component is deactivated, so the horses
				// are deregistered here while the list still holds them.
				ParentLogic.ListComponent.ForeachListElement<CCombinedHorseListEntry>((CCombinedHorseListEntry _elem) => {
					CEntityHorse c = _elem.GetHorse();
					if (c != null)
						c.m_OnWishChanged -= OnHorseWishChanged;
				});
				break;
			case CCombinedAnimHelper.eANIM_STATE.STATE_CLOSING:
                m_AnimationPrefHorse.ResetTrigger("OnShowPrefered");
                m_AnimationPrefHorse.SetTrigger("OnHidePrefered");
				CMainGUI.Instance.RemoveAllBuildingHUDSlots();				
				m_HudSlots = null;
				break;
			case CCombinedAnimHelper.eANIM_STATE.STATE_OPEN:
				m_bAssignTraining = false;

				if (AssignParams.m_eMode == CAssignHorseParam.EMODE.ASSIGN_WISH)
				{
					CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.ASSIGN_COMBINEDWISH_HORSE);
				}
				else if (AssignParams.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_OPEN)
				{
					CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.ASSIGN_TRAINING_OPEN);
					m_bAssignTraining = true;
				}
				else if (AssignParams.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_CLOSED)
				{
					CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.ASSIGN_TRAINING_CLOSED);
					m_bAssignTraining = true;
				}
				else
				{
					CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.ASSIGN_HORSE_STABLE);
				}

				if (AssignParams.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_OPEN ||
					AssignParams.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_CLOSED ||
					AssignParams.m_eMode == CAssignHorseParam.EMODE.ASSIGN_WISH)
				{					
					if (AssignParams.m_DestinationBuilding != null && AssignParams.m_DestinationBuilding.Visual != null)
					{
						// The two-second camera move targets the building's claim position shifted
						// by CalcWatchPosOffset.
						CCamera2DSmooth.Instance.MovePositionTo(AssignParams.m_DestinationBuilding.Visual.GetClaimPosition2D() + CalcWatchPosOffset(), 2f);
					}
				}

                m_SelectionFilter.m_objFilter = null;
                m_AnimationPrefHorse.SetTrigger("OnShowPrefered");
                m_AnimationPrefHorse.ResetTrigger("OnHidePrefered");
                break;
			case CCombinedAnimHelper.eANIM_STATE.STATE_HALF_OPEN:
				m_AnimationPrefHorse.SetTrigger("OnShowPrefered");
				m_AnimationPrefHorse.ResetTrigger("OnHidePrefered");
				break;
		}
	}

	/// <summary>
	/// Casts rays through the screen centre and through the point at three quarters of the width
	/// onto the y = 0 plane, and returns the XZ vector from the right hit point to the centre hit
	/// point.
	/// </summary>
	private UnityEngine.Vector2 CalcWatchPosOffset()
	{
		UnityEngine.Vector2 v2Left = new UnityEngine.Vector2(UnityEngine.Screen.width * 0.5f, UnityEngine.Screen.height * 0.5f);
		UnityEngine.Vector2 v2Right = new UnityEngine.Vector2(UnityEngine.Screen.width * 0.75f, UnityEngine.Screen.height * 0.5f);

		//zero height plane
		UnityEngine.Plane plane = new UnityEngine.Plane(UnityEngine.Vector3.up, UnityEngine.Vector3.zero);
		float fLeftDist = 0f;
		float fRightDist = 0f;
		UnityEngine.Ray rayLeft = CCamera2DSmooth.Instance.Camera.ScreenPointToRay(v2Left);
		UnityEngine.Ray rayRight = CCamera2DSmooth.Instance.Camera.ScreenPointToRay(v2Right);
		plane.Raycast(rayLeft, out fLeftDist);
		plane.Raycast(rayRight, out fRightDist);

		UnityEngine.Vector3 v3LeftPoint = rayLeft.GetPoint(fLeftDist);
		UnityEngine.Vector3 v3RightPoint = rayRight.GetPoint(fRightDist);

		UnityEngine.Vector3 v3Diff = v3LeftPoint - v3RightPoint;

		return new UnityEngine.Vector2(v3Diff.x, v3Diff.z);
	}

	/// <summary>
	/// Returns the running-mode flag of the last list entry holding this horse; a null horse or one
	/// not in the list gives false.
	/// </summary>
	private bool CheckHorseRunningMode(CEntityHorse _horse)
	{
		if (_horse == null)
		{
			return false;
		}
		bool bRunningShown = false;
		ParentLogic.ListComponent.ForeachListElement<CCombinedHorseListEntry>((CCombinedHorseListEntry _elem) => {
			if (_elem.GetHorse() == _horse)					
				bRunningShown = _elem.IsRunningModeShown;
		});
		

		return bRunningShown;
	}


	public CEntityStationaryWithSlots GetDestinationBuilding()
	{
		return AssignParams.m_DestinationBuilding;
	}

	/// <summary>
	/// Yields null when the source character is not a human.
	/// </summary>
	public CEntityHuman GetSourceCharacter()
	{
		return AssignParams.m_SourceCharacter as CEntityHuman;
	}
}
