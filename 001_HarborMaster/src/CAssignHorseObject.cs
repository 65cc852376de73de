/*
 * Binds one horse to the widgets of a list entry in a horse-assignment screen and refreshes them
 * on each Update call. UpdateState decides from horse and param whether the entry shows its
 * default, running or blocked panel. It passes that result through ShowHorseButton into
 * ChangeDragHandleMode, which combines the shared bBaseInteractable flag with the drag mode to set
 * button clickability, the nested-drag flag and the offset arrow. The other updaters copy gender,
 * age, race, level, name, property icons, attributes, wish icon and cost into the widgets. Fields
 * are assigned from outside, and param must be set whenever horse is, since UpdateState reads it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class CAssignHorseObject
{
	/// <summary>
	/// Chooses how a blocked horse reacts to input: ModeNormal makes the button non-interactable,
	/// while ModeNoDragButInteractable keeps it clickable but disables nested dragging and hides
	/// the offset arrow.
	/// </summary>
	public enum EDRAGHANDLEMODE
	{
		ModeNormal,
		ModeNoDragButInteractable
	}

	private CAssignHorseObject.EDRAGHANDLEMODE eDragHandleMode;
	public CAssignHorseParam param;
	public CEntityHorse horse;
	public GameObject rootObj;
	public GameObject defaultObj;
	public GameObject runningObj;
	public GameObject blockObj;
	public GameObject selectObj;
	public Image imgHorse;
	public Button btnHorse;
	public GameObject[] imgPropertiesSkillRoot = new GameObject[3];
	public Image[] imgProperties = new Image[3];
	public GameObject[] imgAttribRoot = new GameObject[4];
	public Image[] imgAttribHighlight = new Image[4];
	public Text[] txtAttrib = new Text[4];
	public GameObject offsetArrow;
	public Text txtHorseName;
	public Image imgGender;
	public Image imgAge;
	public Text txtRace;
	public Text txtLevel;
	public CUGuiProgressBarBase progressBar;
	public CCMonoBehaviour.CGuiResourceList costList;
	public CResourceTable costResource = new CResourceTable();
	public CUGuiWishDisplay wishIcon;
	private bool bIsSelected;
	/// <summary>
	/// Holds the result of the last UpdateState decision, false for a blocked horse;
	/// ChangeDragHandleMode reads it to set the button's actual state.
	/// </summary>
	private bool bBaseInteractable = true;

	/// <summary>
	/// With no button, only the mode is stored. Without a CNestedDrag on the button, the requested
	/// mode is not stored, and a stored ModeNoDragButInteractable falls back to ModeNormal.
	/// Example: ModeNoDragButInteractable with a blocked horse leaves the button interactable, sets
	/// m_DisableButtonDrag and hides the arrow.
	/// </summary>
	public void ChangeDragHandleMode(CAssignHorseObject.EDRAGHANDLEMODE _eDragHandleMode)
	{
		if (this.btnHorse == null)
		{
			this.eDragHandleMode = _eDragHandleMode;
		}
		else
		{
			CNestedDrag nestedDrag = this.btnHorse.GetComponent<CNestedDrag>();
			if (nestedDrag != null)
			{
				this.eDragHandleMode = _eDragHandleMode;
				nestedDrag.m_DisableButtonDrag = (this.eDragHandleMode == CAssignHorseObject.EDRAGHANDLEMODE.ModeNoDragButInteractable && !this.bBaseInteractable);
			}
			else if (this.eDragHandleMode == CAssignHorseObject.EDRAGHANDLEMODE.ModeNoDragButInteractable)
			{
				CDralaviaDebug.LogError("Button has no Nested Drag. Switch back to Mode: ModeNormal ");
				this.eDragHandleMode = CAssignHorseObject.EDRAGHANDLEMODE.ModeNormal;
			}
			CAssignHorseObject.EDRAGHANDLEMODE mode = this.eDragHandleMode;
			if (mode != CAssignHorseObject.EDRAGHANDLEMODE.ModeNormal)
			{
				if (mode == CAssignHorseObject.EDRAGHANDLEMODE.ModeNoDragButInteractable)
				{
					// The button stays clickable even for a blocked horse; only the arrow shows
					// whether it can be assigned.
					this.btnHorse.interactable = true;
					if (this.offsetArrow != null)
					{
						this.offsetArrow.SetActive(this.bBaseInteractable);
					}
				}
			}
			else
			{
				// In ModeNormal, clickability follows the horse's state and the arrow is always
				// shown.
				this.btnHorse.interactable = this.bBaseInteractable;
				if (this.offsetArrow != null)
				{
					this.offsetArrow.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// Most steps return early when the horse or their widget is null; with no horse, UpdateState
	/// leaves the panels as they were.
	/// </summary>
	public void Update()
	{
		this.UpdateState();
		this.UpdateSelected();
		this.UpdateGender();
		this.UpdateAge();
		this.UpdateRace();
		this.UpdateLevel();
		this.UpdateProgress();
		this.UpdateName();
		this.UpdateProperties();
		this.UpdateAttributes();
		this.UpdateWishIcon();
		this.UpdateCost();
	}

	/// <summary>
	/// activeInHierarchy is also false when a parent is inactive, so a hidden entry reports false
	/// even if UpdateState chose the running panel.
	/// </summary>
	public bool IsRunningModeShown()
	{
		return this.runningObj.activeInHierarchy;
	}

	public bool Selected
	{
		get
		{
			return this.bIsSelected;
		}
		set
		{
			// The setter applies the highlight at once instead of waiting for the next Update.
			this.bIsSelected = value;
			this.UpdateSelected();
		}
	}

	/// <summary>
	/// Hooks btnHorse into each non-null screen so that its release event reaches that screen's
	/// callbacks; does nothing without a button.
	/// </summary>
	public void RegisterHorseButtonEvents(List<CUGuiScreen> _GuiScreens)
	{
		if (this.btnHorse != null)
		{
			foreach (CUGuiScreen screen in _GuiScreens)
			{
				if (screen != null)
				{
					screen.SetupCallbackReceiver(this.btnHorse);
					screen.AddTriggerEvents(this.btnHorse, EUGuiEvents.BUTTONRELEASED);
				}
			}
		}
	}

	/// <summary>
	/// Runs three checks in order, and the mode-specific check runs only if neither of the first
	/// two blocked the horse. A blocked horse shows blockObj with a non-interactable button, an
	/// allowed busy horse shows runningObj, and any other horse shows defaultObj.
	/// </summary>
	private void UpdateState()
	{
		if (this.horse == null)
		{
			return;
		}
		bool bCanAssign = true;
		// For a human rider going to a lodge, the horse must match the rider's preferred horse.
		if (this.param.m_DestinationBuilding is CEntityLodge && this.param.m_SourceCharacter is CEntityHuman)
		{
			CEntityHuman horseRider = this.param.m_SourceCharacter as CEntityHuman;
			CHorseMatchResult cHorseMatchResult = horseRider.CheckPreferedHorseMatch(this.horse, false);
			if (!cHorseMatchResult.IsSuccessed)
			{
				this.defaultObj.SetActive(false);
				this.runningObj.SetActive(false);
				this.blockObj.SetActive(true);
				this.ShowHorseButton(2, false);
				bCanAssign = false;
			}
		}
		// A horse with a virtual birthday wish that is one group short of the maximum age group is
		// blocked for human sources and in breeding, event and training modes. Example: with a
		// maximum group of 3, a horse in group 2 gives 2 + 1 >= 3 and is blocked.
		if (this.horse.IsVirtualBirthdayWish && this.horse.GetAgingGroup() + 1 >= CStaticDataManager.Instance.GetHorseParamManager().GetMaxHourseAgeGroup() && ((this.param.m_SourceCharacter is CEntityHuman) || this.param.m_eMode == CAssignHorseParam.EMODE.ASSIGN_BREEDING || this.param.m_eMode == CAssignHorseParam.EMODE.ASSIGN_EVENT || this.param.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_CLOSED || this.param.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_OPEN))
		{
			this.defaultObj.SetActive(false);
			this.runningObj.SetActive(false);
			this.blockObj.SetActive(true);
			this.ShowHorseButton(2, false);
			bCanAssign = false;
		}
		if (bCanAssign)
		{
			// A wish-linked horse counts as busy; busy horses stay assignable but show the running
			// panel.
			bool bIsBusy = this.horse.WishLinkUID != -1L;
			bool bAllowed = true;
			switch (this.param.m_eMode)
			{
			// In stable mode a wish-linked horse is not allowed at all, so it shows as blocked
			// rather than running.
			case CAssignHorseParam.EMODE.ASSIGN_STABLE:
				bAllowed &= !this.horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FOAL);
				bAllowed &= (this.horse.WishLinkUID == -1L);
				break;
			case CAssignHorseParam.EMODE.ASSIGN_WISH:
				// Lodge destinations skip the foal and pensioner checks, and a stroke meadow also
				// requires a pony.
				if (!(this.param.m_DestinationBuilding is CEntityLodge))
				{
					bAllowed &= !this.horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FOAL);
					bAllowed &= !this.horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_PENSIONEER);
					if (this.param.m_DestinationBuilding is CEntityStrokeMeadow)
					{
						bAllowed &= this.horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_PONY);
					}
				}
				// In this mode, and in the training, event and breeding modes, having any wish
				// also counts as busy.
				bIsBusy |= (this.horse.WishId != -1);
				break;
			case CAssignHorseParam.EMODE.ASSIGN_TRAINING_OPEN:
			case CAssignHorseParam.EMODE.ASSIGN_TRAINING_CLOSED:
			case CAssignHorseParam.EMODE.ASSIGN_EVENT:
			case CAssignHorseParam.EMODE.ASSIGN_BREEDING:
				bAllowed &= !this.horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FOAL);
				bAllowed &= !this.horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_PENSIONEER);
				bIsBusy |= (this.horse.WishId != -1);
				break;
			}
			if (bAllowed)
			{
				if (bIsBusy)
				{
					this.defaultObj.SetActive(false);
					this.runningObj.SetActive(true);
					this.blockObj.SetActive(false);
					this.ShowHorseButton(1, true);
				}
				else
				{
					this.defaultObj.SetActive(true);
					this.runningObj.SetActive(false);
					this.blockObj.SetActive(false);
					this.ShowHorseButton(0, true);
				}
			}
			else
			{
				// defaultObj is switched off here, like the other blocked paths.
				this.defaultObj.SetActive(false);
				this.runningObj.SetActive(false);
				this.blockObj.SetActive(true);
				this.ShowHorseButton(2, false);
			}
		}
	}

	/// <summary>
	/// selectObj is only toggled when its active state differs from the flag.
	/// </summary>
	private void UpdateSelected()
	{
		if (this.selectObj == null)
		{
			return;
		}
		if (this.selectObj.activeInHierarchy != this.bIsSelected)
		{
			this.selectObj.SetActive(this.bIsSelected);
		}
	}

	/// <summary>
	/// Every caller passes an id from 0 to 2, so bBaseInteractable ends up equal to bInteractable.
	/// Reapplying the stored drag mode pushes the new value onto the button, the nested drag and
	/// the arrow.
	/// </summary>
	private void ShowHorseButton(int id, bool bInteractable)
	{
		bool bValidId = id >= 0;
		this.bBaseInteractable = (bValidId && bInteractable);
		this.ChangeDragHandleMode(this.eDragHandleMode);
	}

	private void UpdateGender()
	{
		if (this.imgGender != null && this.horse != null)
		{
			CUGuiImageSwitcher imageSwitcher = this.imgGender.GetComponentInChildren<CUGuiImageSwitcher>();
			// The switcher shows image 1 for a female horse and image 0 otherwise.
			imageSwitcher.SwitchImage(this.horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_FEMALE) ? 1 : 0);
		}
	}

	private void UpdateAge()
	{
		if (this.imgAge != null && this.horse != null)
		{
			CUGuiImageSwitcher imageSwitcher = this.imgAge.GetComponentInChildren<CUGuiImageSwitcher>();
			// The aging group value is used directly as the image index.
			imageSwitcher.SwitchImage((int)this.horse.GetAgingGroup());
		}
	}

	private void UpdateRace()
	{
		if (this.txtRace != null && this.horse != null)
		{
			this.txtRace.text = CDralaviaLocaManager.GetInstance().Get(CRTypes.GetLocaIdForHorseType(this.horse.GetHorseRace()));
		}
	}

	private void UpdateLevel()
	{
		if (this.txtLevel != null && this.horse != null)
		{
			// The average is truncated before the level lookup, so 37.8 looks up 37, while
			// UpdateProgress passes the untruncated value.
			int attributeAvarage = (int)this.horse.GetProperty().GetAttributeAvarage();
			int levelByXP = CStaticDataManager.Instance.GetHorseLevelTable().GetLevelByXP(attributeAvarage);
			this.txtLevel.text = levelByXP.ToString();
		}
	}

	private void UpdateProgress()
	{
		if (this.progressBar != null && this.horse != null)
		{
			this.progressBar.SetProgress(CStaticDataManager.Instance.GetHorseLevelTable().GetLevelProgress(this.horse.GetProperty().GetAttributeAvarage()));
		}
	}

	private void UpdateName()
	{
		if (this.txtHorseName == null || this.horse == null)
		{
			return;
		}
		this.txtHorseName.text = this.horse.GetName();
	}

	private void UpdateProperties()
	{
		if (this.horse == null)
		{
			return;
		}
		// This quest trigger hides the skill roots, but the property icons are still filled.
		bool bHideSkills = CQuestTriggers.Instance.CheckTriggered("ShowGUI\\HideHorseSkill");
		int propertyIdx = 0;
		// Enum values that share a bit with 1008, except 1008 itself, are taken as property flags,
		// and each flag the horse has fills the next icon slot. Flags beyond the slot count, three
		// by default, are dropped.
		foreach (Enum propertyValue in Enum.GetValues(typeof(CRTypes.EHorseProperty)))
		{
			if (Convert.ToInt32(propertyValue) != 1008)
			{
				if ((Convert.ToInt32(propertyValue) & 1008) > 0 && this.horse.CheckPropertyFlag((CRTypes.EHorseProperty)((object)propertyValue)) && propertyIdx < this.imgProperties.Length && this.imgProperties[propertyIdx] != null)
				{
					if (this.imgPropertiesSkillRoot[propertyIdx] != null)
					{
						this.imgPropertiesSkillRoot[propertyIdx].SetActive(true);
					}
					this.imgProperties[propertyIdx].gameObject.SetActive(true);
					CUGuiImageSwitcher imageSwitcher = this.imgProperties[propertyIdx].GetComponentInChildren<CUGuiImageSwitcher>();
					imageSwitcher.SwitchImage(CHorseParamManager.GetPropertyIdx((CRTypes.EHorseProperty)((object)propertyValue)));
					if (this.imgPropertiesSkillRoot[propertyIdx] != null)
					{
						this.imgPropertiesSkillRoot[propertyIdx].SetActive(!bHideSkills);
					}
					propertyIdx++;
				}
			}
		}
		// Slots this horse leaves unused are hidden, so icons from an earlier Update do not stay
		// visible.
		for (int i = propertyIdx; i < this.imgProperties.Length; i++)
		{
			if (this.imgProperties[i] != null)
			{
				this.imgProperties[i].gameObject.SetActive(false);
			}
			if (this.imgPropertiesSkillRoot[i] != null)
			{
				this.imgPropertiesSkillRoot[i].SetActive(false);
			}
		}
	}

	private void UpdateAttributes()
	{
		if (this.horse == null)
		{
			return;
		}
		bool bHideAttribs = CQuestTriggers.Instance.CheckTriggered("ShowGUI\\HideHorseAttrib");
		int attribIdx = 0;
		// Enum values that share a bit with 15, except 15 itself, fill the attribute slots in enum
		// order.
		foreach (Enum propertyValue in Enum.GetValues(typeof(CRTypes.EHorseProperty)))
		{
			if (Convert.ToInt32(propertyValue) != 15)
			{
				if ((Convert.ToInt32(propertyValue) & 15) > 0)
				{
					if (attribIdx < this.imgAttribHighlight.Length)
					{
						if (this.imgAttribHighlight[attribIdx] != null)
						{
							// The highlight shows whether the horse has this attribute flag.
							this.imgAttribHighlight[attribIdx].gameObject.SetActive(this.horse.CheckPropertyFlag((CRTypes.EHorseProperty)((object)propertyValue)));
						}
						if (this.txtAttrib[attribIdx] != null)
						{
							// The value is clamped to 0..MaxHorseSkillValue and truncated; with a
							// maximum of 100, 112.6 shows as 100 and -3 shows as 0.
							float attribValue = Mathf.Clamp(this.horse.GetProperty().GetAttributeValue((CRTypes.EHorseProperty)((object)propertyValue)), 0f, (float)CStaticDataManager.Instance.GetInt("MaxHorseSkillValue"));
							this.txtAttrib[attribIdx].text = ((int)attribValue).ToString();
						}
					}
					// Root visibility depends only on the quest trigger.
					this.imgAttribRoot[attribIdx].SetActive(!bHideAttribs);
					attribIdx++;
				}
			}
		}
	}

	private void UpdateWishIcon()
	{
		if (this.wishIcon != null)
		{
			// The horse is passed even when it is null; the wish display decides what to show.
			this.wishIcon.UpdateWishIcon(this.horse);
		}
	}

	/// <summary>
	/// Hides the list when costResource has no rows; otherwise re-initialises it and adds one icon
	/// per row on every Update call.
	/// </summary>
	private void UpdateCost()
	{
		if (this.costList == null)
		{
			return;
		}
		if (this.costResource.GetNumRows() == 0)
		{
			this.costList.gameObject.SetActive(false);
			return;
		}
		this.costList.gameObject.SetActive(true);
		this.costList.Init();
		for (int i = 0; i < this.costResource.GetNumRows(); i++)
		{
			this.costList.AddResourceIcon(this.costResource.GetRow(i));
		}
	}
}
