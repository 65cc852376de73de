/*
 * A pooled list entry that shows one horse in a scrolling list. OnInitGuiElements finds the child
 * widgets once, and NotifyPoolGet hides them all and clears the parameter. Configure then stores a
 * CHorseEntryParam, and from then on OnUpdate runs the Update steps each frame. The horse data
 * comes from a live HorseEntity, GarageHorseData or RandomProperty. The entity is applied first,
 * and garage data, or else the random property, can overwrite it. Many steps return early once
 * their widget is active, so they fill in once per pool use. HideAllElements is what lets them run
 * again.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Shows a horse's picture, gender, age, race, level, skills, attributes, wish state and cost, and
/// decides whether the horse can be picked (the Default, Running or Block look).
/// </summary>
public class CCombinedHorseListEntry : CCombinedBaseListEntry
{
	/// <summary>
	/// Chooses how the main button behaves with its CNestedDrag: draggable and interactable only
	/// when the horse is allowed, or always clickable with dragging turned off for blocked horses.
	/// </summary>
	public enum EDRAGHANDLEMODE
	{
		ModeNormal = 0,
		ModeNoDragButInteractable = 1,
	}

	/// <summary>
	/// The current drag mode. It starts as ModeNormal (0), and NotifyRepool sets it back to that.
	/// </summary>
	private EDRAGHANDLEMODE eDragHandleMode;
	/// <summary>
	/// Configure names the main button with this prefix plus the entry id, so EntryId 42 gives
	/// "horse_42".
	/// </summary>
	private static string m_HorseButtonPrefix = "horse_";

	public static string HorsePrefix { get { return m_HorseButtonPrefix; } }

	// Property flag masks for skill images and attributes.
	private const int PropertyImageMask = 1008;
	/// <summary>
	/// 1008 is 16+32+64+128+256+512 and 15 is 1+2+4+8. So flag 32 counts as a skill image (32 &amp;
	/// 1008 = 32) and flag 4 counts as an attribute (4 &amp; 15 = 4).
	/// </summary>
	private const int PropertyAttributeMask = 15;

	/// <summary>
	/// Whether the horse may be picked, as UpdateState decides through ShowHorseButton.
	/// ChangeDragHandleMode turns this into the button's real interactable state and the arrow's
	/// visibility.
	/// </summary>
	private bool bBaseInteractable = true;
	private CHorseEntryParam m_Param;

	private Button m_HorseButton;
	private GameObject m_OffsetArrow;
	private Image m_HorseImage;

	private Text m_TxtRaceName;
	private Text m_TxtHorseName;

	private Image m_ImgGender;
	private Image m_ImgAge;
	private GameObject m_GrpLevel;
	private Text m_LevelText;
	private GameObject m_GrpFillbar;
	private CUGuiProgressBarBase m_LevelProgress;
	/// <summary>
	/// The level group's x position from the prefab. HideAllElements puts it back, and UpdateLevel
	/// moves non-entity horses 158 units to the right of it.
	/// </summary>
	private float m_LevelInitialXPos;

	public CUGuiWishDisplay m_WishIcon;
	/// <summary>
	/// One name background for each of the Default, Running and Block groups. In shop mode all
	/// three are hidden.
	/// </summary>
	private GameObject[] m_BGNameObjects = new GameObject[3];
	/// <summary>
	/// Three skill slots, found as Skill_1 to Skill_3. Any further skill flags are not shown.
	/// </summary>
	private GameObject[] m_imgPropertiesSkillRoot = new GameObject[3];
	private Image[] m_imgProperties = new Image[3];

	/// <summary>
	/// Four attribute slots, found as Attrib_1 to Attrib_4, each with a highlight image and a value
	/// text.
	/// </summary>
	private GameObject[] m_imgAttribRoot = new GameObject[4];
	private Image[] m_imgAttribHighlight = new Image[4];
	private Text[] m_txtAttrib = new Text[4];

	private GameObject m_CostBG;
	private CCMonoBehaviour.CGuiResourceList m_CostList;
	/// <summary>
	/// The cost shown last. UpdateCost and UpdateTraingCost replace it, and UpdateGlossyAndShine
	/// reads it.
	/// </summary>
	private CResourceTable m_CostResource = new CResourceTable();

	private GameObject m_GrpDefault;
	private GameObject m_GrpDefaultShop;
	private GameObject m_GrpRunning;
	private GameObject m_GrpBlock;
	private GameObject m_GrpSelect;
	private GameObject m_GrpGlossy;
	private GameObject m_GrpShine;
	private Text m_BlockText;	
	/// <summary>
	/// The Selected group's prefab position is kept so the shop offset can be added to it and taken
	/// off again in HideAllElements.
	/// </summary>
	private Vector3 m_InitialSelectPos = Vector3.zero;
	private Vector3 m_SelectHorseShopOffset 	= new Vector3(0.0f, -98.0f, 0.0f);

	/// <summary>
	/// Sprites requested from HorseRenderShotHelper for garage and random horses. Each one added
	/// here is handed back through FreeShot when the GUI elements are deinitialised.
	/// </summary>
	private List<Sprite> m_ThumbnailList 		= new List<Sprite>();
	public Button MainButton { get { return m_HorseButton; } }

	//  Horse List Entries are usually not interactable so that they can be drag and dropped.
	// However, drag and drop it obviously not required sometimes. Then it is up to the user
	// to decide, which mode he wants to have: normal drag and drop with animation like a thumb tack,
	// or a non draggable entry which is full interactable and does not have any animation.
	public void ChangeDragHandleMode(EDRAGHANDLEMODE _eDragHandleMode)
	{
		// MainButton is null before OnInitGuiElements has run. In that case only the mode is
		// stored, and no button or arrow is touched.
		if (MainButton == null)
		{
			eDragHandleMode = _eDragHandleMode; // Theoretically needed, but not practically - and we don't wanna access further down if we are not initialized...?
			return;
		}

		// The drag mode can only be applied when the button carries a CNestedDrag.
		CNestedDrag tNestedDrag = MainButton.GetComponent<CNestedDrag>();
		if (tNestedDrag != null)
		{
			eDragHandleMode = _eDragHandleMode;
			// Drag is switched off only for a blocked horse in the no-drag mode, because then the
			// button stays clickable without being draggable. In every other case dragging stays
			// enabled.
			tNestedDrag.m_DisableButtonDrag = (eDragHandleMode == EDRAGHANDLEMODE.ModeNoDragButInteractable) && !bBaseInteractable;
		}
		else
		{
			// With no CNestedDrag the requested mode is not stored. The mode already stored is
			// checked instead, and the no-drag mode falls back to normal, so the switch below uses
			// the stored mode.
			if (eDragHandleMode == EDRAGHANDLEMODE.ModeNoDragButInteractable)
			{
				CDralaviaDebug.LogError("Button has no Nested Drag. Switch back to Mode: ModeNormal ");
				eDragHandleMode = EDRAGHANDLEMODE.ModeNormal;
			}
		}

		switch (eDragHandleMode)
		{
		case EDRAGHANDLEMODE.ModeNormal:
			// In normal mode a blocked horse's button is not interactable, and the arrow is always
			// shown.
			MainButton.interactable = bBaseInteractable;
			if (m_OffsetArrow != null)
			{
				m_OffsetArrow.SetActive(true);
			}
			break;	

		case EDRAGHANDLEMODE.ModeNoDragButInteractable:
			// In no-drag mode the button can always be clicked, and only the arrow shows whether
			// the horse may be picked.
			MainButton.interactable = true;
			if (m_OffsetArrow != null)
			{
				m_OffsetArrow.SetActive(bBaseInteractable);
			}
			break;
		}
	}

	protected override void OnInitGuiElements()
	{
		base.OnInitGuiElements();

		m_HorseButton = FindElement<Button>("btn_Horse", true);
		m_OffsetArrow = FindTransform("Offset_Arrow", true).gameObject;
		m_HorseImage = FindElement<Image>("img_Horse", true);
		m_TxtRaceName = FindElement<Text>("txt_RASSE", true);
		m_TxtHorseName = FindElement<Text>("txt_BLDNAME", true);

		m_ImgGender = FindElement<Image>("Gender", true);
		m_ImgAge = FindElement<Image>("Age", true);
		m_GrpLevel = FindTransform("BG_LVL", true).gameObject;
		// This must be read before anything moves the level group, since HideAllElements and
		// UpdateLevel both work from this value.
		m_LevelInitialXPos = m_GrpLevel.GetComponent<RectTransform>().transform.localPosition.x;
		m_GrpFillbar = CUnityUtils.FindTransform(m_GrpLevel.transform, "Fillbar").gameObject;
		m_LevelText = FindElement<Text>("txt_LVL", true);
		// The progress bar drives the Fill image and the Bar rect inside the Fillbar child of the
		// level group.
		m_LevelProgress = new CUGuiProgressBarBase(CUnityUtils.FindScript<Image>(m_GrpFillbar, "Fill", true), null, CUnityUtils.FindTransform(m_GrpFillbar.transform, "Bar").GetComponent<RectTransform>(), null);

		// Slot names start at 1 while array indices start at 0, so Skill_1 goes into index 0.
		for (int n = 1; n <= m_imgProperties.Length; ++n)
		{
			m_imgPropertiesSkillRoot[n - 1] = CUnityUtils.FindScript<RectTransform>(RootElement.gameObject, "Skill_" + n.ToString(), true).gameObject;
			m_imgProperties[n - 1] = CUnityUtils.FindScript<Image>(m_imgPropertiesSkillRoot[n - 1], "Icon", true);
		}

		
		// Every attribute slot must exist. A missing Attrib_n throws GameConfigException and stops
		// initialisation.
		for (int n = 1; n <= m_imgAttribRoot.Length; ++n)
		{
			GameObject arkObj = CUnityUtils.FindTransform(RootElement, "Attrib_" + n.ToString()).gameObject;
			if (arkObj != null)
			{
				m_imgAttribRoot[n - 1] = arkObj;
				m_imgAttribHighlight[n - 1] = CUnityUtils.FindScript<Image>(arkObj, "Square_HauptAttribute", true);
				m_txtAttrib[n - 1] = CUnityUtils.FindScript<Text>(arkObj, "txt_SKILL", true);
			}
			else
			{
				throw new GameConfigException("Cant find obj: Attrib_" + n.ToString());
			}
		}

		m_WishIcon = CUnityUtils.FindScript<CUGuiWishDisplay>(RootElement.gameObject, "Wish", true);

		m_CostBG = FindTransform("Background Cost", true).gameObject;
		m_CostList = CUnityUtils.FindScript<CCMonoBehaviour.CGuiResourceList>(RootElement.gameObject, "CostList", true);
		m_CostList.Init();
		m_CostResource = new CResourceTable();

		m_GrpDefaultShop = CUnityUtils.FindScript<RectTransform>(RootElement.gameObject, "DefaultShop", true).gameObject;
		m_GrpDefault = CUnityUtils.FindScript<RectTransform>(RootElement.gameObject, "Default", true).gameObject;
		m_GrpRunning = CUnityUtils.FindScript<RectTransform>(RootElement.gameObject, "Running", true).gameObject;
		m_GrpBlock = CUnityUtils.FindScript<RectTransform>(RootElement.gameObject, "Block", true).gameObject;
		m_GrpSelect = CUnityUtils.FindScript<RectTransform>(RootElement.gameObject, "Selected", true).gameObject;
		// Read before InitModeVisibility can move the group, so that the shop offset is added only
		// once to the prefab position.
		m_InitialSelectPos = m_GrpSelect.transform.localPosition;
		m_BGNameObjects[0] = CUnityUtils.FindScript<RectTransform>(m_GrpDefault, "Background_Name", true).gameObject;
		m_BGNameObjects[1] = CUnityUtils.FindScript<RectTransform>(m_GrpRunning, "Background_Name", true).gameObject;
		m_BGNameObjects[2] = CUnityUtils.FindScript<RectTransform>(m_GrpBlock, "Background_Name", true).gameObject;

		m_GrpGlossy = CUnityUtils.FindScript<RectTransform>(RootElement.gameObject, "Glossy_Glitter", true).gameObject;
		m_GrpShine = CUnityUtils.FindScript<RectTransform>(RootElement.gameObject, "shine", true).gameObject;

		// Every widget starts hidden, so the first OnUpdate after Configure fills each one in.
		HideAllElements();
	}

	public override void RegisterButtons(CUGuiScreen _screen)
	{
		// Without a screen the button gets no click callbacks and the entry only shows data.
		if (_screen == null)
		{
			return;
		}

		_screen.SetupCallbackReceiver(MainButton);
		_screen.AddTriggerEvents(MainButton, EUGuiEvents.OnClick);
	}

	/// <summary>
	/// Resets every widget to hidden and empty, and puts back the level and selection positions.
	/// The early returns in UpdateImage, UpdateGender, UpdateRace, UpdateName and UpdateCost depend
	/// on this reset to fill in again for the next horse.
	/// </summary>
	private void HideAllElements()
	{		
		m_HorseImage.gameObject.SetActive(false);
		m_OffsetArrow.SetActive(false);			

		m_TxtRaceName.gameObject.SetActive(false);
		m_TxtRaceName.text = string.Empty;

		m_TxtHorseName.gameObject.SetActive(false);
		m_TxtHorseName.text = string.Empty;

		// The button stays active but cannot be clicked until UpdateState or the shop mode says
		// otherwise.
		m_HorseButton.interactable = false;		
		m_HorseButton.gameObject.SetActive(true);
		
		m_ImgGender.gameObject.SetActive(false);
		m_ImgAge.gameObject.SetActive(false);
		// Undoes the 158-unit shift that UpdateLevel applies to garage and random horses.
		Vector3 localPosition = m_GrpLevel.GetComponent<RectTransform>().localPosition;
		localPosition.x = m_LevelInitialXPos;
		m_GrpLevel.GetComponent<RectTransform>().transform.localPosition = localPosition;
		m_GrpLevel.SetActive(false);
		m_GrpFillbar.SetActive(false);
		m_LevelText.text    = string.Empty;
		m_LevelText.gameObject.SetActive(false);

		for (int n = 1; n <= m_imgProperties.Length; ++n)
		{
			m_imgPropertiesSkillRoot[n - 1].gameObject.SetActive(false);
		}

		for (int n = 1; n <= m_imgAttribRoot.Length; ++n)
		{
			m_imgAttribRoot[n - 1].SetActive(false);
		}

		// Passing null clears the wish display before the next horse is bound.
		m_WishIcon.UpdateWishIcon(null);

		m_CostList.ClearResourceList();
		m_CostBG.gameObject.SetActive(false);
		m_CostList.gameObject.SetActive(false);
		m_GrpDefault.SetActive(false);
		m_GrpRunning.SetActive(false);
		m_GrpBlock.SetActive(false);
		m_GrpSelect.SetActive(false);
		m_GrpSelect.transform.localPosition = m_InitialSelectPos;
		m_GrpGlossy.SetActive(false);
		m_GrpShine.SetActive(false);
	}

	private void InitModeVisibility()
	{
		// The name backgrounds are visible in every mode except shop mode, where the shop
		// background is shown instead.
		for (int i = 0; i < m_BGNameObjects.Length; i++)
		{
			m_BGNameObjects[i].SetActive(m_Param.DisplayMode != CHorseEntryParam.eDisplayMode.eModeShop);
		}

		m_GrpDefaultShop.SetActive(m_Param.DisplayMode == CHorseEntryParam.eDisplayMode.eModeShop);

		if (m_Param.DisplayMode == CHorseEntryParam.eDisplayMode.eModeShop)
		{
			// Moves the selection frame 98 units down in shop mode. The shop entry is always
			// clickable and visible, whatever UpdateState decides.
			m_GrpSelect.transform.localPosition = m_InitialSelectPos + m_SelectHorseShopOffset;
			MainButton.interactable = true;
			MainButton.gameObject.SetActive(true);
		}
	}

	protected override void OnDeinitGuiElements()
	{
		// Hands back the sprites requested by UpdateImage before the base class tears the elements
		// down.
		foreach (Sprite thumbnail in m_ThumbnailList)
		{
			CGameLogic.currentInstance.HorseRenderShotHelper.FreeShot(thumbnail);
		}

		base.OnDeinitGuiElements();
	}

	public override void SetSelected(bool _bSelected)
	{
		m_GrpSelect.SetActive(_bSelected);
	}

	public override void NotifyPoolGet(object _Param)
	{
		// Clears all visuals left over from the last horse before the entry is used again.
		HideAllElements();

		RootElement.gameObject.name = "Used_HorseListEntry";

		// With no parameter, OnUpdate does nothing until Configure supplies one.
		m_Param = null;

		base.NotifyPoolGet(_Param);
	}

	public override void NotifyRepool()
	{
		// Resets the drag mode so the next user starts from the draggable default, and renames the
		// objects to mark them as unused.
		ChangeDragHandleMode(CCombinedHorseListEntry.EDRAGHANDLEMODE.ModeNormal);

		RootElement.gameObject.name = "Unused_HorseListEntry";
		MainButton.gameObject.name = "btn_HL_default";
		base.NotifyRepool();
	}

	protected override void Configure(object _Param)
	{
		// Any argument that is not a CHorseEntryParam becomes null here.
		m_Param = _Param as CHorseEntryParam;

		// A precache parameter only warms the pool. It is dropped, so the entry stays blank and
		// OnUpdate skips it.
		if (m_Param != null && m_Param.IsPrecacheInit)
		{
			m_Param = null;
			return;
		}

		// Shop layout and the button name are set up once per binding. The Update steps take care
		// of the rest every frame.
		InitModeVisibility();
		MainButton.name = HorsePrefix + m_Param.EntryId.ToString();

		if (m_Param == null)
		{
			throw new GameConfigException("Horse List Entry Creation Failed while unexpected given Param!");
		}
	}

	public override void OnUpdate()
	{
		base.OnUpdate();

		// Check Object pool handle!
		if (m_Param == null)
		{
			return;
		}

		// UpdateState runs first so the button's interactability for this frame is set before the
		// other visuals. UpdateCost runs before UpdateGlossyAndShine because the glossy effect
		// reads the cost table that UpdateCost fills in.
		UpdateState();
		UpdateImage();
		UpdateGender();
		UpdateAge();
		UpdateRace();
		UpdateLevel();
		UpdateProgress();
		UpdateName();
		UpdateProperties();
		UpdateAttributes();
		UpdateWishIcon();

		UpdateCost();

		UpdateGlossyAndShine();
	}

	public override float GetElementHeight()
	{
		// Starts from the prefab height and subtracts the parts that are hidden. For example, with
		// a root of 300, a name background of 40 and a cost background of 60, a shop entry with
		// garage data is 300-40-60 = 200 high. A move entry in closed training is 300-60 = 240.
		float height = this.RootElement.sizeDelta.y;
		float heightToRefill = 0;
		float heightNameToRefill = 0;

		// The name is hidden in shop mode, so its height is not needed.
		if (m_Param.DisplayMode == CHorseEntryParam.eDisplayMode.eModeShop)
		{
			heightNameToRefill = m_BGNameObjects[0].GetComponent<RectTransform>().sizeDelta.y;
		}

		switch (m_Param.DisplayMode)
		{
			case CHorseEntryParam.eDisplayMode.eModeMove:
			{
				var eMode = m_Param.AssignHorseParam.m_eMode;
				switch(eMode)
				{
					case CAssignHorseParam.EMODE.ASSIGN_TRAINING_CLOSED:
						heightToRefill = m_CostBG.GetComponent<RectTransform>().sizeDelta.y;
						break;
				}
			}
			break;

			case CHorseEntryParam.eDisplayMode.eModeShop:
			{
				if (m_Param.GarageHorseData != null)
				{
					heightToRefill = m_CostBG.GetComponent<RectTransform>().sizeDelta.y;
				}
			}
			break;
		}

		height -= heightNameToRefill;
		height -= heightToRefill;
		return height;
	}

	/// <summary>
	/// In shop mode the entry moves up by the name background height. Together with the height
	/// taken off in GetElementHeight, this closes the gap left by the hidden name.
	/// </summary>
	public override void AdjustTransform(Vector3 _vNewPos)
	{
		if (m_Param.DisplayMode == CHorseEntryParam.eDisplayMode.eModeShop)
		{
			_vNewPos += new Vector3(0.0f, m_BGNameObjects[0].GetComponent<RectTransform>().sizeDelta.y, 0.0f);
		}
		base.AdjustTransform(_vNewPos);
	}

	/// <summary>
	/// Chooses one of Default, Running or Block for entity horses that have assignment parameters.
	/// Block wins whenever a lodge preference or birthday rule applies, and the later checks are
	/// then skipped through bAllowOtherPossibilities.
	/// </summary>
	private void UpdateState()
	{
		if (m_Param.HorseEntity == null || m_Param.AssignHorseParam == null)
		{
			return;
		}

		bool bAllowOtherPossibilities = true;
		// For lodges we need to check, if the horse is preferred by this human to put him to a blocked state.
		if (m_Param.AssignHorseParam.m_DestinationBuilding is CEntityLodge && m_Param.AssignHorseParam.m_SourceCharacter is CEntityHuman)
		{
			CEntityLodge lodge = m_Param.AssignHorseParam.m_DestinationBuilding as CEntityLodge;
			CEntityHuman human = m_Param.AssignHorseParam.m_SourceCharacter as CEntityHuman;
			// Only a failed preference match blocks the horse here. A match leaves the normal
			// checks below to decide.
			var result = human.CheckPreferedHorseMatch(m_Param.HorseEntity, false);
			if (!result.IsSuccessed)
			{
				m_GrpDefault.SetActive(false);
				m_GrpRunning.SetActive(false);
				m_GrpBlock.SetActive(true);

				ShowHorseButton(2, false);
				bAllowOtherPossibilities = false;
			}
		}

		if (m_Param.HorseEntity.IsVirtualBirthdayWish)
		{
			int maxAge = CStaticDataManager.Instance.GetHorseParamManager().GetMaxHourseAgeGroup();
			// The horse is blocked when the next age group reaches the maximum. For example, with
			// a maximum of 4, group 3 gives 3+1 = 4 and the horse is blocked, while group 2 gives
			// 3 and it is not.
			if (m_Param.HorseEntity.GetAgingGroup() + 1 >= maxAge)
			{
				// We know that the assignment params give us the "source character".
				// If the source character is a human, this means that we operate on
				// the horse-pocket of this human!
				if (m_Param.AssignHorseParam.m_SourceCharacter is CEntityHuman ||
					m_Param.AssignHorseParam.m_eMode == CAssignHorseParam.EMODE.ASSIGN_BREEDING ||
					m_Param.AssignHorseParam.m_eMode == CAssignHorseParam.EMODE.ASSIGN_EVENT ||
					m_Param.AssignHorseParam.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_CLOSED ||
					m_Param.AssignHorseParam.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_OPEN)
				{
					m_GrpDefault.SetActive(false);
					m_GrpRunning.SetActive(false);
					m_GrpBlock.SetActive(true);

					ShowHorseButton(2, false);
					bAllowOtherPossibilities = false;
				}
			}
		}

		if (bAllowOtherPossibilities)
		{
			// A WishLinkUID of -1 means the horse is not linked to a wish, so any other value
			// shows the Running look.
			bool bWished = m_Param.HorseEntity.WishLinkUID != -1;
			bool bAllowed = true;
			// Modes not listed here keep bAllowed true, so for them only the wish link decides
			// between Running and Default.
			switch (m_Param.AssignHorseParam.m_eMode)
			{
				case CAssignHorseParam.EMODE.ASSIGN_STABLE:
					// No foals in stable
					bAllowed = bAllowed && !m_Param.HorseEntity.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FOAL);
					// Only not wished horses can be assigned to the stable
					bAllowed = bAllowed && m_Param.HorseEntity.WishLinkUID == -1;
					break;

				case CAssignHorseParam.EMODE.ASSIGN_WISH:
					// Outside of lodges: no foals or pensioners, and only ponies in the stroke meadow.
					if (!(m_Param.AssignHorseParam.m_DestinationBuilding is CEntityLodge))
					{
						bAllowed = bAllowed && !m_Param.HorseEntity.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FOAL);
						bAllowed = bAllowed && !m_Param.HorseEntity.CheckPropertyFlag(CRTypes.EHorseProperty.IS_PENSIONEER);
						if (m_Param.AssignHorseParam.m_DestinationBuilding is CEntityStrokeMeadow)
						{
							bAllowed = bAllowed && m_Param.HorseEntity.CheckPropertyFlag(CRTypes.EHorseProperty.IS_PONY);
						}
					}	

					// If we have a wish pointing onto an other horse, we cannot display it in the wish stable until the
					// wish horse is removed!
					bWished = bWished || m_Param.HorseEntity.WishId != -1;
					break;

				case CAssignHorseParam.EMODE.ASSIGN_TRAINING_OPEN:
				case CAssignHorseParam.EMODE.ASSIGN_TRAINING_CLOSED:
				case CAssignHorseParam.EMODE.ASSIGN_EVENT:
				case CAssignHorseParam.EMODE.ASSIGN_BREEDING:
					// No foals
					bAllowed = bAllowed && !m_Param.HorseEntity.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FOAL);
					// No pensioners
					bAllowed = bAllowed && !m_Param.HorseEntity.CheckPropertyFlag(CRTypes.EHorseProperty.IS_PENSIONEER);

					// If we have a wish pointing onto an other horse, we cannot display it until the
					// wish horse is removed!
					bWished = bWished || m_Param.HorseEntity.WishId != -1;
					break;
			}

			// A horse that fails a mode rule is blocked, even if it is also wished.
			if (!bAllowed)
			{
				m_GrpDefault.SetActive(false);
				m_GrpRunning.SetActive(false);
				m_GrpBlock.SetActive(true);

				ShowHorseButton(2, false);
			}
			else
			{
				// A wished horse is shown as Running but can still be picked.
				if (bWished)
				{
					m_GrpDefault.SetActive(false);
					m_GrpRunning.SetActive(true);
					m_GrpBlock.SetActive(false);

					ShowHorseButton(1, true);
				}
				else
				{
					m_GrpDefault.SetActive(true);
					m_GrpRunning.SetActive(false);
					m_GrpBlock.SetActive(false);

					ShowHorseButton(0, true);
				}
			}
		}
	}

	/// <summary>
	/// Only the sign of id is read, and the callers pass 0, 1 or 2. The base interactability is
	/// therefore bInteractable, and it is applied again through the mode already stored.
	/// </summary>
	private void ShowHorseButton(int id, bool bInteractable)
	{
		bool bActive = id >= 0;
		this.bBaseInteractable = bActive ? bInteractable : false;
		ChangeDragHandleMode(eDragHandleMode);
	}

	private void UpdateImage()
	{
		// Returns once a picture is shown, so each horse's picture is set once per pool use. A
		// null render leaves the image hidden, and the next frame tries again.
		if (m_HorseImage.gameObject.activeSelf)
		{
			return;
		}

		if (m_Param.HorseEntity != null)
		{
			// The entity caches its own render, so this sprite is not added to m_ThumbnailList.
			Sprite render = m_Param.HorseEntity.GetAndCacheRenderShot();
			if (render != null)
			{
				m_HorseImage.sprite = render;
				m_HorseImage.gameObject.SetActive(true);
			}
		}

		// Garage data is checked after the entity and wins if both are set. Requested shots are
		// recorded so they can be freed later.
		if (m_Param.GarageHorseData != null)
		{
			Sprite render = CGameLogic.currentInstance.HorseRenderShotHelper.RequestShot(m_Param.GarageHorseData.Desc.m_eHorseType, m_Param.GarageHorseData.Outfit);
			if (render != null)
			{
				m_HorseImage.sprite = render;
				m_HorseImage.gameObject.SetActive(true);
				m_ThumbnailList.Add(render);
			}
		}
		else if (m_Param.RandomProperty != null)
		{
			Sprite render = CGameLogic.currentInstance.HorseRenderShotHelper.RequestShot(m_Param.RandomProperty.m_CharDesc.m_eHorseType, null);
			if (render != null)
			{
				m_HorseImage.sprite = render;
				m_HorseImage.gameObject.SetActive(true);
				m_ThumbnailList.Add(render);
			}

		}
	}

	private void UpdateGender()
	{
		if (m_ImgGender.gameObject.activeSelf)
		{
			return;
		}

		// Switcher image 1 is used for female horses and image 0 otherwise.
		CUGuiImageSwitcher tSwitcher = m_ImgGender.GetComponentInChildren<CUGuiImageSwitcher>();
		if (m_Param.HorseEntity != null)
		{
			tSwitcher.SwitchImage(m_Param.HorseEntity.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FEMALE) ? 1 : 0);
			m_ImgGender.gameObject.SetActive(true);
		}

		if (m_Param.GarageHorseData != null)
		{
			tSwitcher.SwitchImage(m_Param.GarageHorseData.Properties.CheckFlag(CRTypes.EHorseProperty.IS_FEMALE) ? 1 : 0);
			m_ImgGender.gameObject.SetActive(true);
		}
		else if (m_Param.RandomProperty != null)
		{
			tSwitcher.SwitchImage(m_Param.RandomProperty.m_Property.CheckFlag(CRTypes.EHorseProperty.IS_FEMALE) ? 1 : 0);
			m_ImgGender.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Unlike most steps this one has no early return, so the age image is set again every frame.
	/// An entity shows its aging group as the image index.
	/// </summary>
	public void UpdateAge()
	{
		if (m_Param.HorseEntity != null)
		{
			m_ImgAge.GetComponentInChildren<CUGuiImageSwitcher>().SwitchImage(m_Param.HorseEntity.GetAgingGroup());
			m_ImgAge.gameObject.SetActive(true);
		}

		// Horses from lodges and random horses are shown with a fixed age image.
		if (m_Param.RandomProperty != null || m_Param.GarageHorseData != null)
		{
			m_ImgAge.GetComponentInChildren<CUGuiImageSwitcher>().SwitchImage(1);
			m_ImgAge.gameObject.SetActive(true);
		}
	}

	private void UpdateRace()
	{
		if (m_TxtRaceName.gameObject.activeSelf)
		{
			return;
		}

		if (m_Param.HorseEntity != null)
		{
			// An entity shows its localised race. Garage data below puts its Name into the same
			// race field.
			m_TxtRaceName.text = CDralaviaLocaManager.GetInstance().Get(CRTypes.GetLocaIdForHorseType(m_Param.HorseEntity.GetHorseRace()));
			m_TxtRaceName.gameObject.SetActive(true);
		}

		if (m_Param.GarageHorseData != null)
		{
			m_TxtRaceName.text = m_Param.GarageHorseData.Name;
			m_TxtRaceName.gameObject.SetActive(true);
		}
		else if (m_Param.RandomProperty != null)
		{
			m_TxtRaceName.text = CDralaviaLocaManager.GetInstance().Get(m_Param.RandomProperty.m_CharDesc.m_LocaId);
			m_TxtRaceName.gameObject.SetActive(true);
		}
	}

	private void UpdateLevel()
	{
		if (m_Param.HorseEntity != null)
		{
			// The attribute average is cut to an int and passed as the XP value. For example, an
			// average of 57.8 becomes 57, and GetLevelByXP(57) gives the level shown.
			int iHorseLevel 				= (int)m_Param.HorseEntity.GetProperty().GetAttributeAvarage();
			int calculatedHorseLevel 		= CStaticDataManager.Instance.GetHorseLevelTable().GetLevelByXP(iHorseLevel);

			m_LevelText.text = calculatedHorseLevel.ToString();
			m_GrpLevel.gameObject.SetActive(true);
			m_LevelText.gameObject.SetActive(true);

		}

		if (m_Param.GarageHorseData != null)
		{
			int iHorseLevel = (int)m_Param.GarageHorseData.Properties.GetAttributeAvarage();
			int calculatedHorseLevel 	= CStaticDataManager.Instance.GetHorseLevelTable().GetLevelByXP(iHorseLevel);

			m_LevelText.text 	= calculatedHorseLevel.ToString();
			Vector3 localPosition = m_GrpLevel.GetComponent<RectTransform>().localPosition;
			// Garage and random horses have no progress bar, so their level badge moves 158 units
			// right. The other steps reset this shift through m_LevelInitialXPos.
			localPosition.x 	= m_LevelInitialXPos + 158.0f;
			m_GrpLevel.GetComponent<RectTransform>().transform.localPosition = localPosition;
			m_GrpLevel.gameObject.SetActive(true);
			m_LevelText.gameObject.SetActive(true);
		}
		else if (m_Param.RandomProperty != null)
		{
			int iHorseLevel = (int)m_Param.RandomProperty.m_Property.GetAttributeAvarage();
			int calculatedHorseLevel 	= CStaticDataManager.Instance.GetHorseLevelTable().GetLevelByXP(iHorseLevel);

			m_LevelText.text 	= calculatedHorseLevel.ToString();
			Vector3 localPosition = m_GrpLevel.GetComponent<RectTransform>().localPosition;
			localPosition.x 	= m_LevelInitialXPos + 158.0f;
			m_GrpLevel.GetComponent<RectTransform>().transform.localPosition = localPosition;
			m_GrpLevel.gameObject.SetActive(true);
			m_LevelText.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Only entity horses get a progress bar. The level table is given the float average without
	/// truncation.
	/// </summary>
	private void UpdateProgress()
	{
		if (m_Param.HorseEntity != null)
		{
			m_LevelProgress.SetProgress(CStaticDataManager.Instance.GetHorseLevelTable().GetLevelProgress(m_Param.HorseEntity.GetProperty().GetAttributeAvarage()));
			m_GrpFillbar.SetActive(true);
		}
	}

	private void UpdateName()
	{
		if (m_TxtHorseName.gameObject.activeSelf)
		{
			return;
		}

		// Names are shown only for entity horses outside shop mode, and once shown they are not
		// set again until the entry is reset.
		if (m_Param.DisplayMode == CHorseEntryParam.eDisplayMode.eModeShop)
		{
			return;
		}

		if (m_Param.HorseEntity == null)
		{
			return;
		}

		m_TxtHorseName.text = m_Param.HorseEntity.GetName();
		m_TxtHorseName.gameObject.SetActive(true);
	}

	/// <summary>
	/// Works in the same order as the other steps: entity first, then garage data, or else the
	/// random property, which can overwrite it.
	/// </summary>
	private void UpdateProperties()
	{
		if (m_Param.HorseEntity != null)
		{
			UpdateProperties(m_Param.HorseEntity.GetProperty());
		}

		if (m_Param.GarageHorseData != null)
		{
			UpdateProperties(m_Param.GarageHorseData.Properties);
		}
		else if (m_Param.RandomProperty != null)
		{
			UpdateProperties(m_Param.RandomProperty.m_Property);
		}
	}

	/// <summary>
	/// Goes through the property enum in declaration order. Each set flag that overlaps
	/// PropertyImageMask fills the next free skill slot, and the slots left over are hidden. For
	/// example, flags 16 and 64 set fill slots 0 and 1 and hide slot 2. A fourth matching flag is
	/// ignored.
	/// </summary>
	private void UpdateProperties(CHorseProperty _property)
	{
		if (_property == null)
		{
			return;
		}

		// When this quest trigger has fired, the icons are still chosen but their slot roots stay
		// hidden.
		bool hideProperties = CQuestTriggers.Instance.CheckTriggered("ShowGUI\\HideHorseSkill");

		int idx = 0;
		foreach (System.Enum flag in System.Enum.GetValues(typeof(CRTypes.EHorseProperty)))
		{
			// Skip the combined mask value itself.
			if (System.Convert.ToInt32(flag) == PropertyImageMask)
			{
				continue;
			}

			// Doing it this stupid way, because there are collisions on the enum! Or we simply should not use the enum, but rather the indicies?
			if ((System.Convert.ToInt32(flag) & PropertyImageMask) > 0)
			{
				if (_property.CheckFlag((CRTypes.EHorseProperty)flag))
				{
					if (idx < m_imgProperties.Length && m_imgProperties[idx] != null)
					{
						if (m_imgPropertiesSkillRoot[idx] != null)
						{
							m_imgPropertiesSkillRoot[idx].SetActive(true);
						}

						m_imgProperties[idx].gameObject.SetActive(true);
						CUGuiImageSwitcher tSwitcher = m_imgProperties[idx].GetComponentInChildren<CUGuiImageSwitcher>();
						// The switcher index comes from CHorseParamManager.GetPropertyIdx for the
						// flag, not from the slot position.
						tSwitcher.SwitchImage(CHorseParamManager.GetPropertyIdx((CRTypes.EHorseProperty)flag));

						if (m_imgPropertiesSkillRoot[idx] != null)
						{
							// The root is first activated and then set by the trigger, so with the
							// trigger set the slot ends up hidden.
							m_imgPropertiesSkillRoot[idx].SetActive(!hideProperties);
						}
						idx++;
					}
				}
			}
		}

		for (var i = idx; i < m_imgProperties.Length; i++)
		{
			if (m_imgProperties[i] != null)
			{
				m_imgProperties[i].gameObject.SetActive(false);
			}

			if (m_imgPropertiesSkillRoot[i] != null)
			{
				m_imgPropertiesSkillRoot[i].SetActive(false);
			}
		}
	}

	private void UpdateAttributes()
	{
		if (m_Param.HorseEntity != null)
		{
			UpdateAttributes(m_Param.HorseEntity.GetProperty());
		}
		if (m_Param.GarageHorseData != null)
		{
			UpdateAttributes(m_Param.GarageHorseData.Properties);
		}
		else if (m_Param.RandomProperty != null)
		{
			UpdateAttributes(m_Param.RandomProperty.m_Property);
		}
	}

	/// <summary>
	/// Each enum value that overlaps PropertyAttributeMask takes the next attribute slot, whether
	/// or not it is set. Set flags get a highlight. The text shows the value clamped to between 0
	/// and MaxHorseSkillValue and then truncated: with a maximum of 100, 123.7 shows as 100 and
	/// 42.9 shows as 42.
	/// </summary>
	private void UpdateAttributes(CHorseProperty _property)
	{
		if (_property == null)
		{
			return;
		}

		bool hideAttribIcons = CQuestTriggers.Instance.CheckTriggered("ShowGUI\\HideHorseAttrib");

		int idx = 0;
		foreach (System.Enum flag in System.Enum.GetValues(typeof(CRTypes.EHorseProperty)))
		{
			// Skip the combined mask value itself.
			if (System.Convert.ToInt32(flag) == PropertyAttributeMask)
			{
				continue;
			}

			if ((System.Convert.ToInt32(flag) & PropertyAttributeMask) > 0)
			{
				if (idx < m_imgAttribHighlight.Length)
				{
					// Set direct wished attributes higher!
					if (m_imgAttribHighlight[idx] != null)
					{
						m_imgAttribHighlight[idx].gameObject.SetActive(_property.CheckFlag((CRTypes.EHorseProperty)flag));
					}

					if (m_txtAttrib[idx] != null)
					{
						float value = Mathf.Clamp(_property.GetAttributeValue((CRTypes.EHorseProperty)flag),
							0.0f, CStaticDataManager.Instance.GetInt("MaxHorseSkillValue"));
						m_txtAttrib[idx].text = ((int)value).ToString();
					}
				}
				// Slot visibility depends only on the quest trigger. A shown slot keeps whatever
				// highlight and value the steps above gave it.
				m_imgAttribRoot[idx].SetActive(!hideAttribIcons);
				idx++;
			}
		}
	}

	private void UpdateWishIcon()
	{
		// Only entity horses have a wish state. For other sources the icon stays as
		// HideAllElements left it.
		if (m_Param.HorseEntity == null)
		{			
			return;
		}

		m_WishIcon.UpdateWishIcon(m_Param.HorseEntity);
	}

	private void UpdateCost()
	{
		// An active cost background means the cost was built earlier in this pool use, so icons
		// are not added a second time.
		if (m_CostBG.activeSelf)
		{
			return; // everything allready setup.
		}

		bool bRequiresCostUpdate = false;

		if (m_Param.HorseEntity != null)
		{
			// An entity has a known cost only when it is being moved into a training mode.
			if (m_Param.DisplayMode == CHorseEntryParam.eDisplayMode.eModeMove)
			{
				// For Training Mode, we know how much!
				if (m_Param.AssignHorseParam.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_CLOSED || m_Param.AssignHorseParam.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_OPEN)
				{
					m_CostResource = m_Param.HorseEntity.CalcTrainingCost();
					bRequiresCostUpdate = true;
				}
			}
		}

		// Garage data produces no cost. Because it is checked first, a random property is ignored
		// whenever garage data is also set.
		if (m_Param.GarageHorseData != null)
		{
		}
		else if (m_Param.RandomProperty != null)
		{
			m_CostResource = m_Param.RandomProperty.m_CostTable;
			bRequiresCostUpdate = true;
		}

		if (bRequiresCostUpdate)
		{
			m_CostBG.gameObject.SetActive(true);
			// An empty cost table shows only the background, and the icon list stays hidden.
			if (m_CostResource.GetNumRows() == 0)
			{
				// Enable, just to display the BG.
				m_CostList.gameObject.SetActive(false);
				return;
			}

			m_CostList.gameObject.SetActive(true);
			m_CostList.Init();
			for (int n = 0; n < m_CostResource.GetNumRows(); ++n)
			{
				m_CostList.AddResourceIcon(m_CostResource.GetRow(n));
			}
		}
	}

	/// <summary>
	/// Calculates the training cost again and rebuilds the icons from it.
	/// </summary>
	public void UpdateTraingCost()
	{
		// Can be called from outside to recalculate the training cost, for example after the cost
		// may have changed. It skips UpdateCost's early return but keeps UpdateCost's mode checks.
		if (m_Param.DisplayMode != CHorseEntryParam.eDisplayMode.eModeMove)
		{
			return;
		}

		if (m_Param.AssignHorseParam.m_eMode != CAssignHorseParam.EMODE.ASSIGN_TRAINING_CLOSED && m_Param.AssignHorseParam.m_eMode != CAssignHorseParam.EMODE.ASSIGN_TRAINING_OPEN)
		{
			return;
		}

		if (m_Param.HorseEntity == null)
		{
			return;
		}

		m_CostResource = m_Param.HorseEntity.CalcTrainingCost();
		m_CostBG.gameObject.SetActive(true);
		if (m_CostResource.GetNumRows() == 0)
		{
			// Enable, just to display the BG.
			m_CostList.gameObject.SetActive(false);
			return;
		}

		m_CostList.gameObject.SetActive(true);
		m_CostList.Init();
		for (int n = 0; n < m_CostResource.GetNumRows(); ++n)
		{
			m_CostList.AddResourceIcon(m_CostResource.GetRow(n));
		}
	}

	/// <summary>
	/// Only random horses can glitter, and only when their cost has an RC row with an amount above
	/// zero. This method never switches the effect off; HideAllElements does that on the next pool
	/// get.
	/// </summary>
	private void UpdateGlossyAndShine()
	{
		bool activate = false;
		if (m_Param.RandomProperty != null)
		{
			var row = m_CostResource.GetRowByType(CRTypes.EResourceType.RC);
			activate = row != null && row.amount > 0;
		}

		if (activate)
		{
			m_GrpGlossy.SetActive(true);
			m_GrpShine.SetActive(true);
		}
	}

	/// <summary>
	/// Works out the level with the same steps as UpdateLevel but changes no widgets. With no horse
	/// source it returns 1.
	/// </summary>
	public int GetHorseLevel()
	{
		int iHorseLevel = 0;
		int calculatedHorseLevel = 1;

		if (m_Param.HorseEntity != null)
		{
			iHorseLevel = (int)m_Param.HorseEntity.GetProperty().GetAttributeAvarage();
			calculatedHorseLevel = CStaticDataManager.Instance.GetHorseLevelTable().GetLevelByXP(iHorseLevel);

		}

		if (m_Param.GarageHorseData != null)
		{
			iHorseLevel = (int)m_Param.GarageHorseData.Properties.GetAttributeAvarage();
			calculatedHorseLevel = CStaticDataManager.Instance.GetHorseLevelTable().GetLevelByXP(iHorseLevel);
		}
		else if (m_Param.RandomProperty != null)
		{
			iHorseLevel = (int)m_Param.RandomProperty.m_Property.GetAttributeAvarage();
			calculatedHorseLevel = CStaticDataManager.Instance.GetHorseLevelTable().GetLevelByXP(iHorseLevel);
		}
		return calculatedHorseLevel;
	}

	/// <summary>
	/// Returns null for garage and random entries, which have no entity.
	/// </summary>
	public CEntityHorse GetHorse()
	{
		return m_Param.HorseEntity;
	}

	/// <summary>
	/// These flags read the look that UpdateState and UpdateWishIcon last set, so they are only
	/// meaningful after an OnUpdate.
	/// </summary>
	public bool IsBlock { get { return m_GrpBlock.activeSelf; } }
	public bool IsWishActive { get { return m_WishIcon.gameObject.activeSelf; } }
	public bool IsRunningModeShown { get { return m_GrpRunning.activeSelf; } }
}
