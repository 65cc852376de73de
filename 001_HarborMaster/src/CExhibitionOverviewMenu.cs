/*
 * Drives a popup for preparing one exhibition entry, built from the setup data handed over in
 * OnParams. OnParams must run before OnStart, because almost every step reads m_Params. OnStart
 * creates the requirement, fee, reward, win chance and equipment slot widgets, then subscribes to
 * the link's horse and item change events, each of which funnels into UpdateAllComponents. The
 * finish button either shows an info dialog or runs a buy chain whose price adds premium purchases
 * for unmet required requirements; a confirmed purchase starts the exhibition and consumes the
 * resources. The file also holds the menu's parameter class and a producer that persists its
 * exhibition link by uid.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.Events;

using Dralavia;

public class CExhibitionOverviewMenu : CGuiLogicBaseScreenSpaceCamera
{
    /// <summary>
    /// Published at the end of OnStart and cleared in OnEnd, so it is non-null only between those
    /// two calls.
    /// </summary>
    public static CExhibitionOverviewMenu CurrentInstance;
	private bool m_bMenuOpen = false;
	/// <summary>
	/// Set in OnParams; Exhibition, ExhibitionLink and nearly all of OnStart dereference it.
	/// </summary>
	private CExhibitionOverviewMenuParams m_Params;

	private CExhibitionOverviewMenu.CAssignHorseElement m_assignHorseElement;

	private RectTransform m_reqTemplate;
	private CCMonoBehaviour.CGuiResourceList m_feeList;
	/// <summary>
	/// Indexed by the ERequirements value cast from 0 to 2, matching the ReqRoot_0 to ReqRoot_2
	/// anchors.
	/// </summary>
	private CGuiExhibitionRequirement[] m_guiRequirements = new CGuiExhibitionRequirement[3];
	private RectTransform[] m_guiRequirementRoots = new RectTransform[3];
	private CCMonoBehaviour.CGuiResourceList m_rewardList;
    private CCMonoBehaviour.CGuiResourceList m_optionalRewardList;
	/// <summary>
	/// One entry per equip slot, indexed by the EExhibitionItemEquipSlot value cast from 0 to 3, so
	/// OnItemChanged can index it with (int)_slot.
	/// </summary>
	private CExhibitionOverviewMenu.CAssignItemElement[] m_assignItemElements = new CExhibitionOverviewMenu.CAssignItemElement[4];
	private CExhibitionWinChanceBarComponent m_winChanceBar;
	private Button m_startButton;
    /// <summary>
    /// Written by TryStartExhibition and read later in the buy chain callback, so it holds the
    /// value from the most recent attempt.
    /// </summary>
    private bool m_isRequirementsPremiumBuyNeeded;

    private Text m_txtVC;
    private Text m_txtRC;
    private GameObject m_requirementCosts;
    private Text m_txtRequirementCosts;

    public CExhibitionOverviewMenu()
	{
		Scene = "EventOverview";
		IsPopup = true;
	}

	public bool IsMenuOpen{
		get { return m_bMenuOpen; }
		set{
			m_bMenuOpen = value;
		}
	}

	public HorseFarm.Exhibitions.CExhibition Exhibition
	{
		get { return m_Params.m_SetupData.ExhibitionLink.Exhibition; }
	}

	public HorseFarm.Exhibitions.CExhibitionLink ExhibitionLink
	{
		get { return m_Params.m_SetupData.ExhibitionLink; }
	}

	public override void OnParams(CLogicParams _Params)
	{
		// Expects a CExhibitionOverviewMenuParams; any other type leaves m_Params null, and every
		// later read of the setup data then throws.
		m_Params = _Params as CExhibitionOverviewMenuParams;

		base.OnParams(_Params);
	}

	public override void OnStart()
	{
		base.OnStart();

		CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.SHOW_EVENTMENU);
        
		    m_startButton = FindElement<Button>("btn_Finish");
        

		// GUI reqirement stuff.
		m_reqTemplate = FindTransform("ReqCloneElement");
		// The template stays hidden; only its clones, activated below, are shown.
		m_reqTemplate.gameObject.SetActive(false);
		for (int i = 0; i < 3; i++)
		{
			m_guiRequirementRoots[i] = FindTransform("ReqRoot_" + i);
		}
		for (int i = 0; i < 3; i++)
		{
			// Requirement i is looked up by casting the index to ERequirements, so roots 0, 1 and
			// 2 show enum values 0, 1 and 2.
			CGuiExhibitionRequirement guiReq = CreateRequirementElement(Exhibition.GetRequirement((HorseFarm.Exhibitions.CExhibition.ERequirements)i));
			// SetParent with false keeps the clone's local values, which still hold the offscreen
			// spawn position, so position and scale are reset to sit it at the root's origin.
			guiReq.RootElement.SetParent(m_guiRequirementRoots[i], false);
			guiReq.RootElement.localPosition = new Vector3(0f, 0f, 0f);
			guiReq.RootElement.localScale = new Vector3(1f, 1f, 1f);
			guiReq.RootElement.gameObject.SetActive(true);
			AddGuiComponent(guiReq);
			m_guiRequirements[i] = guiReq;
			// Percentages show from the start, while checkmarks stay off until UpdateRequirements
			// evaluates the link.
			m_guiRequirements[i].SetPercentVisible(true);
			m_guiRequirements[i].SetCheckmarkVisible(false);
		}

        m_requirementCosts = FindTransform("AddionalCostsRequirement").gameObject;
        m_txtRequirementCosts = FindElement<Text>("txtRequirementCosts");
        // Hidden until UpdateRequrementCosts finds a premium RC cost to display.
        m_requirementCosts.SetActive(false);

        // GUI cost and reward stuff.
        m_feeList = FindElement<CCMonoBehaviour.CGuiResourceList>("OverallCostList");
		m_rewardList = FindElement<CCMonoBehaviour.CGuiResourceList>("RewardResList");
        m_optionalRewardList = FindElement<CCMonoBehaviour.CGuiResourceList>("OptRewardResList");

        // Fee, Reward and OptionalReward may each be null, and a null table adds no icons to its
        // list.
        if (Exhibition.Fee != null)
		{
			for (int i = 0; i < Exhibition.Fee.GetNumRows(); i++)
			{
				m_feeList.AddResourceIcon(Exhibition.Fee.GetRow(i));
			}
		}
		if (Exhibition.Reward != null)
		{
			for (int i = 0; i < Exhibition.Reward.GetNumRows(); i++)
			{
				m_rewardList.AddResourceIcon(Exhibition.Reward.GetRow(i));
			}
		}
        if (Exhibition.OptionalReward != null)
        {
            for (int i = 0; i < Exhibition.OptionalReward.GetNumRows(); i++)
            {
                m_optionalRewardList.AddResourceIcon(Exhibition.OptionalReward.GetRow(i));
            }
        }

        // GUI win chance bar stuff.
        m_winChanceBar = new CExhibitionWinChanceBarComponent(m_Params.m_SetupData);
		// The bar holds the same setup data object, so each UpdateVisuals call reads the link's
		// live state.
		m_winChanceBar.Init(this, FindTransform("WinChanceBar"));
		AddGuiComponent(m_winChanceBar);

        // GUI equipment assignment stuff.
        for (int i = 0; i < 4; i++)
		{
			// Slot i is enum value i, and its widget is found by the enum value's name appended to
			// "Select_".
			HorseFarm.Exhibitions.EExhibitionItemEquipSlot slot = (HorseFarm.Exhibitions.EExhibitionItemEquipSlot)i;
			m_assignItemElements[i] = new CExhibitionOverviewMenu.CAssignItemElement(slot);
			m_assignItemElements[i].Init(this, FindTransform("Select_" + slot.ToString()));
			AddGuiComponent(m_assignItemElements[i]);
		}
		m_assignHorseElement = new CExhibitionOverviewMenu.CAssignHorseElement(m_Params.m_SetupData);
		m_assignHorseElement.Init(this, FindTransform("Select_HORSE"));
		AddGuiComponent(m_assignHorseElement);

		// GUI callback registration.
		ExhibitionLink.delegateHorseChanged += OnHorseChanged;
		// Both handlers end in UpdateAllComponents, and OnEnd removes both subscriptions.
		ExhibitionLink.delegateItemChanged += OnItemChanged;

        // Update GUI data.
        m_assignHorseElement.SetHorse(m_Params.m_SetupData.ExhibitionLink.Horse);
		// Must follow the creation of every widget above, since the refresh touches the bar, the
		// requirements, the item elements and the cost label.
		UpdateAllComponents();

        m_txtVC = FindElement<Text>("TxtVC");
        m_txtVC.text = CPlayerManager.Instance.VC.ToString();

        m_txtRC = FindElement<Text>("TxtRC");
        m_txtRC.text = CPlayerManager.Instance.RC.ToString();

        // Keeps the VC and RC counters current; OnEnd unsubscribes this handler.
        CPlayerManager.Instance.delegatePlayerDataChanged += OnPlayerDataChanged;

        {
            Button buttonVC = FindElement<Button>("PlusVC");
            buttonVC.onClick.AddListener(OnPlusVCClicked);
            Button buttonRC = FindElement<Button>("PlusRC");
            buttonRC.onClick.AddListener(OnPlusRCClicked);
  
           m_bMenuOpen = true;
           CurrentInstance = this;

           // Replays the item handler for all four slots so the icons reflect items already
           // equipped on the link; each call also runs UpdateAllComponents again.
           for (int i = 0; i < 4; ++i)
           {
               OnItemChanged(ExhibitionLink, (HorseFarm.Exhibitions.EExhibitionItemEquipSlot)i);
           }
        }
    }

    protected override void OnMadeVisibleAfterStart()
    {
        base.OnMadeVisibleAfterStart();

        // Requires CExhibitionMenu.CurrentInstance to be set when this popup first becomes
        // visible, and hides that menu behind it.
        CExhibitionMenu.CurrentInstance.Hide();
    }
	/// <summary>
	/// Destroys the cached horse preview and removes the three subscriptions made in OnStart before
	/// the base teardown, so those events stop calling into this menu.
	/// </summary>
	public override void OnEnd()
	{
		// Clear resources of visual horse inside our setup data.
		m_Params.m_SetupData.DestroyVisualHorse();

		// GUI callback registration.
		ExhibitionLink.delegateHorseChanged -= OnHorseChanged;
		ExhibitionLink.delegateItemChanged -= OnItemChanged;
        CPlayerManager.Instance.delegatePlayerDataChanged -= OnPlayerDataChanged;

        CurrentInstance = null;

        base.OnEnd();
	}

    private void OnPlayerDataChanged(CRTypes.EResourceType _resource, int _oldValue, int _newValue)
    {
        // Writes the new amount into the matching counter; other resource types change nothing.
        if(_resource == CRTypes.EResourceType.RC) { m_txtRC.text = _newValue.ToString(); }
        else if(_resource == CRTypes.EResourceType.VC) { m_txtVC.text = _newValue.ToString();}
    }

    private void OnPlusRCClicked()
    {

    }

    private void OnPlusVCClicked()
    {
        // Opens the payment flow; the counters only update if the player data change event fires
        // afterwards.
        HarborMaster.CExternalInterfaceManager.Instance.OpenPayment();
    }

    private void UpdateRequirements()
	{
		// Update state of the 3 requirement gui components.
		for (int i = 0; i < 3; i++)
		{
			CGuiExhibitionRequirement guiReq = m_guiRequirements[i];
			// Each requirement judges the whole link, so the checkmark follows the current horse
			// and items.
			bool bFulfilling = guiReq.Requirement.IsFulfillingRequirement(ExhibitionLink);
			guiReq.SetCheckmarkVisible(bFulfilling);
		}
	}

	private void OnHorseChanged(HorseFarm.Exhibitions.CExhibitionLink _link)
	{
		UpdateAllComponents();
	}

	private void OnItemChanged(HorseFarm.Exhibitions.CExhibitionLink _link, HorseFarm.Exhibitions.EExhibitionItemEquipSlot _slot)
	{
		// SetItem treats -1 as an empty slot and hides the icon.
		int equippedItemDescId = _link.GetItemInSlot(_slot);
		m_assignItemElements[(int)_slot].SetItem(equippedItemDescId);
		UpdateAllComponents();
	}

	private void UpdateAllComponents()
	{
		// Single refresh path, called from OnStart and from both link change handlers.
		m_winChanceBar.UpdateVisuals();
		UpdateRequirements();
		UpdateStartButton();
		UpdateAssignElements();
        UpdateRequrementCosts();
    }

    private void UpdateRequrementCosts()
    {
        // Sums one RequirementPremiumBuyCost for each of REQUIRED_1 and REQUIRED_2 the horse
        // misses; if that cost is 10 RC and both are missed, the label reads 20.
        if(!ExhibitionLink.IsHorseFulfillingBasicRequirements())
        {
            // Built fresh on each call, so amounts never accumulate across refreshes.
            CResourceTable cost = new CResourceTable();
            if(!ExhibitionLink.IsHorseFulfillingRequirement(HorseFarm.Exhibitions.CExhibition.ERequirements.REQUIRED_1))
            {
                cost += HorseFarm.Exhibitions.CExhibitionManager.Instance.RequirementPremiumBuyCost;
            }
            if(!ExhibitionLink.IsHorseFulfillingRequirement(HorseFarm.Exhibitions.CExhibition.ERequirements.REQUIRED_2))
            {
                cost += HorseFarm.Exhibitions.CExhibitionManager.Instance.RequirementPremiumBuyCost;
            }

            // The label is switched on only when the summed table holds a positive RC amount.
            if(cost.GetRowByType(CRTypes.EResourceType.RC).amount>0)
            {
                m_txtRequirementCosts.text = cost.GetRowByType(CRTypes.EResourceType.RC).amount.ToString();
                m_requirementCosts.SetActive(true);
            }
        }
        else
        {
            m_requirementCosts.SetActive(false);
        }
    }

    /// <summary>
    /// Runs on every refresh, so item slots turn active as soon as the link has a horse.
    /// </summary>
    private void UpdateAssignElements()
	{
		for (int i = 0; i < 4; i++)
		{
			// Disable assignment if no horse assigned.
			m_assignItemElements[i].Active = (ExhibitionLink.Horse != null);
		}
	}

	private void UpdateStartButton()
	{
	}

	/// <summary>
	/// Dispatches on the event identifier: each select button opens or re-shows the equipment menu
	/// for its category, finish starts or explains, close removes this logic.
	/// </summary>
	public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
	{
		base.OnUGuiButtonPressed(_Button, _EventIdentifier);

		if (_EventIdentifier == "btn_SelectHorse")
		{
			OpenEquipmentMenu(EExhibitionAssignCategory.HORSE);
		}
		else if (_EventIdentifier == "btn_SelectItem_Bridle")
		{
			OpenEquipmentMenu(EExhibitionAssignCategory.BRIDLE);
		}
		else if (_EventIdentifier == "btn_SelectItem_Saddle")
		{
			OpenEquipmentMenu(EExhibitionAssignCategory.SADDLE);
		}
		else if (_EventIdentifier == "btn_SelectItem_Saddlecloth")
		{
			OpenEquipmentMenu(EExhibitionAssignCategory.SADDLECLOTH);
		}
		else if (_EventIdentifier == "btn_SelectItem_Bandages")
		{
			OpenEquipmentMenu(EExhibitionAssignCategory.BANDAGES);
		}
		else if (_EventIdentifier == "btn_Finish")
		{
			// An incomplete setup only opens an info dialog without an OK button, and nothing is
			// bought or started.
			if (ExhibitionLink.IsSetupComplete())
			{
				TryStartExhibition();
			}
			else
			{
				CDialogParams readme = new CDialogParams("BuildTrackDialog");
				readme.m_bHasOkButton = false;
				readme.TitleText = CDralaviaLocaManager.GetInstance().Get(11001);
				readme.DescriptionText = CDralaviaLocaManager.GetInstance().Get(22107);
				CLogicManager.Instance.AddLogic<CDialogInfo>(readme);
			}
		}
		else if (_EventIdentifier == "btn_close")
		{
			CloseSelf();
		}
	}

	private void OpenEquipmentMenu(EExhibitionAssignCategory _category)
	{
        // Reuses an open equipment menu instead of creating a second one; only a newly created
        // menu gets OnEquipmentMenuClosed registered here.
        if(CExhibitionEquipmentMenu.CurrentInstance==null)
        {
		    CExhibitionEquipmentMenuParams param = new CExhibitionEquipmentMenuParams(m_Params.m_SetupData, _category);
		    param.delegateMenuClosed += OnEquipmentMenuClosed;
		    CLogicManager.Instance.AddLogic<CExhibitionEquipmentMenu>(param);
        }
        else
        {
            CExhibitionEquipmentMenu.CurrentInstance.Show(_category);
        }
	}

	private void OnEquipmentMenuClosed()
	{
		// Re-syncs the horse preview after the equipment menu closes, because the horse may have
		// changed there.
		m_assignHorseElement.SetHorse(m_Params.m_SetupData.ExhibitionLink.Horse);
	}

	private void TryStartExhibition()
	{
		// Starts with the RC prompt and switches to always asking once premium requirement
		// purchases join the price.
		CDialogHelper.eBUYCHAIN_PREASK_METHOD askMethod = CDialogHelper.eBUYCHAIN_PREASK_METHOD.RC_ASK;
		// Without a fee, the price starts from an empty table.
		CResourceTable cost = (Exhibition.Fee != null) ? Exhibition.Fee.Clone() : new CResourceTable();

		// Same premium sum as the cost label, so the price matches what the menu displayed;
		// missing only REQUIRED_2 adds one RequirementPremiumBuyCost to the fee.
		if (!ExhibitionLink.IsHorseFulfillingBasicRequirements())
		{
			m_isRequirementsPremiumBuyNeeded = true;
			askMethod = CDialogHelper.eBUYCHAIN_PREASK_METHOD.ALLWAYS_ASK;
			if (!ExhibitionLink.IsHorseFulfillingRequirement(HorseFarm.Exhibitions.CExhibition.ERequirements.REQUIRED_1))
			{
				cost += HorseFarm.Exhibitions.CExhibitionManager.Instance.RequirementPremiumBuyCost;
			}
			if (!ExhibitionLink.IsHorseFulfillingRequirement(HorseFarm.Exhibitions.CExhibition.ERequirements.REQUIRED_2))
			{
				cost += HorseFarm.Exhibitions.CExhibitionManager.Instance.RequirementPremiumBuyCost;
			}
		}
		else
		{
			m_isRequirementsPremiumBuyNeeded = false;
		}

		// The answer arrives in OnStartExhibitionBuyChainResult, which reads
		// m_isRequirementsPremiumBuyNeeded as set above.
		CDialogHelper.HandleBuyChain(askMethod,
			         803115,
			         -1,
			         cost,
			         null,
			         OnStartExhibitionBuyChainResult);
	}

	private void OnStartExhibitionBuyChainResult(CDialogResult _result)
	{
		if (_result.m_bOk)
		{
			// The cost is taken from the confirmed dialog's parameters; if CheckResources returns
			// any row, the callback returns without starting anything.
			CBuyDialogParams buyParams = (CBuyDialogParams)_result.m_DialogParams;
			CResourceTable blockingResourcesTable = CPlayerManager.Instance.CheckResources(buyParams.m_CostTable);
			if (blockingResourcesTable.HasRows())
			{
				return;
			}

			// Resources are consumed only after StartExhibition reports success, and the KPI
			// records the exhibition uid and description id.
			bool bSuccess = HorseFarm.Exhibitions.CExhibitionManager.Instance.StartExhibition(ExhibitionLink);
			if (bSuccess)
			{
				int exhibitionId = Exhibition.uid;
                int descriptionId = Exhibition.descId;

				CPlayerManager.Instance.ConsumeResources(buyParams.m_CostTable, new HarborMaster.KPI.CResourceKPI(
					HarborMaster.KPI.EKPIReason.REASON_EXHIBITION_STARTED, exhibitionId, descriptionId));
                
                // Marks on the link whether the requirements were bought, using the flag from the
                // latest TryStartExhibition.
                ExhibitionLink.RequirementsPremiumBought = m_isRequirementsPremiumBuyNeeded;

                // Play sound effect.
                CAudioManager.Instance.Play("sfx_event_start");

                // Close gui.
                CExhibitionMenu.CurrentInstance.CloseSelf();
            }
		}
	}

	/// <summary>
	/// Removes this logic first, then fires the close delegate only when it is set and reports
	/// Valid.
	/// </summary>
	private void CloseSelf()
	{
        m_bMenuOpen = false;
		CLogicManager.Instance.RemoveLogic(this);

		if (m_Params.delegateOverviewMenuClosed != null && m_Params.delegateOverviewMenuClosed.Valid)
		{
			m_Params.delegateOverviewMenuClosed.Invoke();
		}
	}

	public CGuiExhibitionRequirement CreateRequirementElement(HorseFarm.Exhibitions.CExhibitionRequirement _req)
	{
		// The clone spawns far off at x = -3000 until OnStart reparents it and resets its
		// position.
		GameObject goClone = (GameObject)Instantiate(m_reqTemplate.gameObject, new Vector3(-3000f, 0f, 0f), default(Quaternion));

		CDralaviaDebug.Assert(goClone != null, "GuiExhibitionRequirement template could not be instantiated.");

		RectTransform cloneRootTransform = goClone.GetComponent<RectTransform>();
		CDralaviaDebug.Assert(cloneRootTransform != null, "GuiExhibitionRequirement Template missing a RectTransform component.");

		// The returned component is neither parented nor registered; OnStart does both.
		CGuiExhibitionRequirement retVal = new CGuiExhibitionRequirement(_req);
		retVal.Init(this , cloneRootTransform);

		return retVal;
	}

	/// <summary>
	/// Shows the link's horse as a 3D preview in the horse slot, or the empty slot icon when there
	/// is none.
	/// </summary>
	private class CAssignHorseElement
		: CGuiLogicComponent
	{
		private CExhibitionSetupData m_SetupData;

		private Image m_slotIcon;
		private Transform m_HorseRoot;

		public CAssignHorseElement(CExhibitionSetupData _SetupData)
			: base()
		{
			m_SetupData = _SetupData;
		}

		protected override void OnInitGuiElements()
		{
			base.OnInitGuiElements();

			m_slotIcon = FindElement<Image>("Horse_empty");
			m_HorseRoot = FindElement<Transform>("HorseRoot");
		}
		protected override void OnDeinitGuiElements()
		{
			base.OnDeinitGuiElements();
		}

		/// <summary>
		/// The preview comes from the setup data via GetOrCreateVisualHorse, which reuses the
		/// cached visual for the same horse; a null result, as with no horse on the link, shows the
		/// empty icon instead.
		/// </summary>
		public void SetHorse(CEntityHorse _horse)
		{
			CVisualCharacter visualHorse = m_SetupData.GetOrCreateVisualHorse();

			if (visualHorse != null)
			{
				m_slotIcon.gameObject.SetActive(false);
				// Reparented with local values kept, then position, scale and rotation are reset
				// so the model sits at HorseRoot's origin.
				visualHorse.transform.SetParent(m_HorseRoot, false);

                visualHorse.transform.localPosition = Vector3.zero;
                visualHorse.transform.localScale = new Vector3(1f, 1f, 1f);
                visualHorse.transform.localRotation = Quaternion.identity;

                m_HorseRoot.gameObject.SetActive(true);
			}
			else
			{
				m_HorseRoot.gameObject.SetActive(false);
				m_slotIcon.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Shows the icon of the item in one equip slot, with -1 meaning empty.
	/// </summary>
	public class CAssignItemElement
		: CGuiLogicComponent
	{
		private HorseFarm.Exhibitions.EExhibitionItemEquipSlot m_slot;
		private Image m_iconImage;

		public CAssignItemElement(HorseFarm.Exhibitions.EExhibitionItemEquipSlot _slot)
			: base()
		{
			m_slot = _slot;
		}

		protected override void OnInitGuiElements()
		{
			base.OnInitGuiElements();

			m_iconImage = FindElement<Image>("filled");
			// Starts empty; OnStart later replays OnItemChanged to show items that are already
			// equipped.
			SetItem(-1);
		}

		public void SetItem(int _itemId)
		{
			if (_itemId != -1)
			{
				// The sprite is looked up by the item id passed in.
				m_iconImage.sprite = CExhibitionItemSpriteInfo.GetInstance().GetExhibitionItemSprite(_itemId);
				m_iconImage.gameObject.SetActive(true);
			}
			else
			{
				m_iconImage.gameObject.SetActive(false);
			}
		}
	}
}

/// <summary>
/// Carries the setup data shared by the menu's components and an optional callback that CloseSelf
/// fires.
/// </summary>
public class CExhibitionOverviewMenuParams
	: CLogicParams
{
	public CExhibitionOverviewMenuParams(CExhibitionSetupData _SetupData)
		: base()
	{
		m_SetupData = _SetupData;
	}

	public CExhibitionSetupData m_SetupData;
	public CDralaviaGenericDelegate<System.Action> delegateOverviewMenuClosed;
}

public class CExhibitionProducer : CRProducerBase
{
	private HorseFarm.Exhibitions.CExhibitionLink m_ExhibitionLink;
	/// <summary>
	/// -1 means no link; the uid is what gets serialized, and the link object is resolved from it
	/// on demand.
	/// </summary>
	private int m_exhibitionLinkUID = -1;

	public HorseFarm.Exhibitions.CExhibitionLink ExhibitionLink
	{
		get
		{
			// After deserialization only the uid is known, so the first read looks the link up and
			// caches it; if the manager has none, it stays null and the lookup repeats on the next
			// read.
			if (m_ExhibitionLink == null && m_exhibitionLinkUID != -1)
			{
				m_ExhibitionLink = HorseFarm.Exhibitions.CExhibitionManager.Instance.GetExhibitionLinkByUIDOrNull(m_exhibitionLinkUID);
			}

			return m_ExhibitionLink;
		}
		set
		{
			m_ExhibitionLink = value;
			// Keeps the uid in step with the link, with null giving -1.
			m_exhibitionLinkUID = (m_ExhibitionLink == null) ? -1 : m_ExhibitionLink.uid;
		}
	}
	/// <summary>
	/// These flags are set before base.Init runs.
	/// </summary>
	public override void Init(CEntity _Owner)
	{
		m_bAvailableInForeignGame = false;

		// The producer starts inactive.
		m_StartMode = EStartMode.INACTIVE;

		// We don't auto-claim. We collect on our own.
		m_bAutoClaim = false;
		m_fIconAutoClaimTime = 0f;

		// We have no specific management of the progress bar.
		m_bUseProgressBar = false;

        base.Init(_Owner);
	}

    protected override void OnStarted()
    {
        base.OnStarted();
    }

	protected override void OnFinished()
	{
        base.OnFinished();

        // A missing link is logged with its uid, and the producer returns to its default state
        // instead of finishing the link; OnClaim handles a missing link the same way.
        if(ExhibitionLink == null)
        {
            CDralaviaDebug.LogError("ExhibitionProducer finished, but associated ExhibitionLink not found: " + m_exhibitionLinkUID);
            EnterDefaultState();
            return;
        }

        ExhibitionLink.Finish();
    }

	protected override void OnClaim()
	{
		base.OnClaim();

        if(ExhibitionLink == null)
        {
            CDralaviaDebug.LogError("ExhibitionProducer claimed, but associated ExhibitionLink not found: " + m_exhibitionLinkUID);
            EnterDefaultState();
            return;
        }

		ExhibitionLink.Claim();
	}

	public override void OnDeSerialize(CSerializedProducer _serialData)
	{
		base.OnDeSerialize(_serialData);

		// Only the uid under key "exl" is restored, -1 when absent; the link itself is resolved on
		// the first read of ExhibitionLink.
		m_exhibitionLinkUID = _serialData.UserData.GetUserDataInt("exl", -1);
	}
	public override CSerializedProducer Serialize()
	{
		CSerializedProducer retVal = base.Serialize();

		// Stores the uid rather than the link, the counterpart of OnDeSerialize.
		retVal.UserData.SetUserData("exl", m_exhibitionLinkUID);

		return retVal;
	}
}
