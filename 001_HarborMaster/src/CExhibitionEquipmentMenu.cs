/*
 * Popup screen where the player assigns a horse and equipment items to an exhibition entry held in
 * the shared ExhibitionLink. OnStart builds the three requirement rows, the reward icon lists and
 * the category toggles. It then creates the item shop, horse selector, drop slot and win-chance
 * bar components and subscribes to their drop delegates. Category toggles lead to ChangeCategory,
 * which activates one selector and refreshes the drop slot. A horse or item drop writes into the
 * link and then refreshes the bar, slot, requirement checkmarks and toggle visibility; an item the
 * player does not own goes through a buy dialog first. CloseSelf only hides the screen, and Show
 * brings it back for a chosen category.
 */
using Dralavia;
using Dralavia.Utils;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using HarborMaster;
using HarborMaster.KPI;


using HorseFarm.Exhibitions;

public class CExhibitionEquipmentMenu : CGuiLogicBaseScreenSpaceCamera
{
    //---------------------------------------------------------------
	// Static
	
	public static CExhibitionEquipmentMenu CurrentInstance = null;

    public CDralaviaGenericDelegate<System.Action> delegateMenuClosed;
			
	//---------------------------------------------------------------
	// Public interface
	
	public CExhibitionEquipmentMenu()
    {
        Scene = "EventEquipment";
        IsPopup = true;
    }

    /// <summary>
    /// Only the four item categories map to equip slots; any other value, including HORSE, throws
    /// GameLogicException, so callers must check for the horse category first.
    /// </summary>
    public static EExhibitionItemEquipSlot GetItemEquipSlotByAssignCategory(EExhibitionAssignCategory _categ)
    {
        switch(_categ)
        {
            case EExhibitionAssignCategory.BANDAGES:   return EExhibitionItemEquipSlot.BANDAGES;
            case EExhibitionAssignCategory.BRIDLE:     return EExhibitionItemEquipSlot.BRIDLE;
            case EExhibitionAssignCategory.SADDLE:     return EExhibitionItemEquipSlot.SADDLE;
            case EExhibitionAssignCategory.SADDLECLOTH:return EExhibitionItemEquipSlot.SADDLECLOTH;
            default: throw new GameLogicException("No equip slot assigned to shop category " + _categ);
        }    
    }

    public CExhibition Exhibition
    {
        // Both link properties read through m_Params, so they work only after OnParams has
        // received a CExhibitionEquipmentMenuParams.
        get { return m_Params.m_SetupData.ExhibitionLink.Exhibition; }
    }

    public CExhibitionLink ExhibitionLink
    {
        get { return m_Params.m_SetupData.ExhibitionLink; }
    }


    public EExhibitionAssignCategory CurrentCategory
    {
        get { return m_iCurCat; }
    }

    //---------------------------------------------------------------
	// CGuiLogicBase overrides
		
	public override void OnParams(CLogicParams _Params)
    {
        // The 'as' cast yields null for any other params type, and every later access through
        // m_Params would then throw.
        m_Params = _Params as CExhibitionEquipmentMenuParams;
        base.OnParams(_Params);
	}
	
	public override void OnStart()
	{
		base.OnStart();

        // These three must run before the components below. InitRequirements and InitRewards read
        // Exhibition, and InitCategoryToggles attaches the listeners that SetCategoryToggleActive
        // relies on.
        InitRequirements();
        InitRewards();
        InitCategoryToggles();

        m_assignItemComponent = new CExhibitionAssignItemComponent();
        m_assignItemComponent.Init(this, FindTransform("ItemShop"));
        AddGuiComponent(m_assignItemComponent);

        // Drops from the shop and the horse selector both report back here, and these handlers
        // write the dropped entry into the link.
        m_assignItemComponent.delegateItemDropped += OnItemDropped;

        m_assignHorseComponent = new CExhibitionAssignHorseComponent();
        m_assignHorseComponent.Init(this, FindTransform("HorseSelect"));
        AddGuiComponent(m_assignHorseComponent);

        m_assignHorseComponent.delegateHorseDropped += OnHorseDropped;

        m_dropComponent = new CExhibitionEquipmentDropComponent(m_Params.m_SetupData);
        m_dropComponent.Init(this, FindTransform("DropSlot"));
        AddGuiComponent(m_dropComponent);

        m_winChanceBarComponent = new CExhibitionWinChanceBarComponent(m_Params.m_SetupData);
        m_winChanceBarComponent.Init(this, FindTransform("WinChanceBar"));
        AddGuiComponent(m_winChanceBarComponent);

        // Leads to ChangeCategory, either through a toggle listener or by a direct OnCatChanged
        // call, so every component it uses must already exist.
        SetCategoryToggleActive(m_Params.m_InitialCategory);

        // Brings the slot and bar in line with whatever horse and items the link already holds
        // when the menu opens.
        m_dropComponent.UpdateVisuals();
        m_winChanceBarComponent.UpdateVisuals();

        UpdateRequirements();
        UpdateCategoryVisibility();

        CurrentInstance = this;
	}
	
	public override void OnEnd()
	{
		base.OnEnd();
        CurrentInstance = null;
	}

    /// <summary>
    /// Reopens the hidden menu on a given category. The direct ChangeCategory call is needed
    /// because OnCatChanged returns early when the category is unchanged, and CloseSelf left both
    /// selectors inactive.
    /// </summary>
    public void Show(EExhibitionAssignCategory _category)
    {
        m_Params.m_InitialCategory = _category;
        SetCategoryToggleActive(m_Params.m_InitialCategory);
        ChangeCategory(m_iCurCat);
        m_dropComponent.UpdateVisuals();
        m_winChanceBarComponent.UpdateVisuals();
        UpdateCategoryVisibility();

        SetVisibleByTransform(true);
    }

    /// <summary>
    /// Hides the screen instead of ending it, so CurrentInstance stays set and Show can bring it
    /// back. The close callback is read from the params and invoked only when it is set and Valid.
    /// </summary>
    private void CloseSelf()
    {
        SetVisibleByTransform(false);
        m_assignHorseComponent.Active = false;
        m_assignItemComponent.Active = false;

        if (m_Params.delegateMenuClosed != null && m_Params.delegateMenuClosed.Valid)
        {
            m_Params.delegateMenuClosed.Invoke();
        }
    }
            
    /// <summary>
    /// Builds exactly three requirement rows: loop index 0 to 2 is cast to
    /// CExhibition.ERequirements, and each row is cloned into root "ReqRoot_0" through "ReqRoot_2".
    /// </summary>
    private void InitRequirements()
    {
        m_reqTemplate = FindTransform("ReqCloneElement");

        // The template stays hidden so that only the clones are visible; each clone is activated
        // after it is placed.
        m_reqTemplate.gameObject.SetActive(false);

        for (int i = 0; i < 3; ++i)
        {
            m_guiRequirementRoots[i] = FindTransform("ReqRoot_" + i);
        }

        for (int i = 0; i < 3; ++i)
        {
            CGuiExhibitionRequirement req =  CreateRequirementElement(Exhibition.GetRequirement((CExhibition.ERequirements)i));
           
            // Clones are created off-screen by CreateRequirementElement. Reparenting without
            // keeping world position and zeroing the local position moves each one onto its root.
            req.RootElement.SetParent(m_guiRequirementRoots[i], false);
            req.RootElement.localPosition = new Vector3(0, 0, 0);
            req.RootElement.localScale = new Vector3(1, 1, 1);
            req.RootElement.gameObject.SetActive(true);

            AddGuiComponent(req);
                        
            m_guiRequirements[i] = req;

            // Each row starts with its percent shown and its checkmark hidden, and
            // UpdateRequirements then sets the checkmark.
            m_guiRequirements[i].SetPercentVisible(true);            
            m_guiRequirements[i].SetCheckmarkVisible(false);
        }
    }
    
    /// <summary>
    /// Each checkmark shows whether the link, with its current horse and items, meets that
    /// requirement; it is rerun after every horse drop and every equip.
    /// </summary>
    private void UpdateRequirements()
    {
        for (int i = 0; i < 3; ++i)
        {
            CGuiExhibitionRequirement req = m_guiRequirements[i];
            bool fulfilled = req.Requirement.IsFulfillingRequirement(ExhibitionLink);
            req.SetCheckmarkVisible(fulfilled);
        }
    }

    /// <summary>
    /// Item category toggles are shown only while the link has a horse; the HORSE toggle's
    /// visibility is left as it is.
    /// </summary>
    private void UpdateCategoryVisibility()
    {
        Toggle[] itoggles = m_CatToggleGrp.gameObject.GetComponentsInChildren<Toggle>();

        foreach(var kvp in m_CategoryToggles)
        {
            if(kvp.Key != EExhibitionAssignCategory.HORSE)
                kvp.Value.gameObject.SetActive(ExhibitionLink.Horse != null);
        }        
    }

    /// <summary>
    /// Both reward tables may be null; otherwise each table row becomes one resource icon in its
    /// list.
    /// </summary>
    private void InitRewards()
    {
        m_rewardList = FindElement<CCMonoBehaviour.CGuiResourceList>("RewardResList");
        m_optionalRewardList = FindElement<CCMonoBehaviour.CGuiResourceList>("OptRewardResList");

        if (Exhibition.Reward != null)
        {
            for (int i = 0; i < Exhibition.Reward.GetNumRows(); ++i)
            {
                m_rewardList.AddResourceIcon(Exhibition.Reward.GetRow(i));
            }
        }

        if (Exhibition.OptionalReward != null)
        {
            for (int i = 0; i < Exhibition.OptionalReward.GetNumRows(); ++i)
            {
                m_optionalRewardList.AddResourceIcon(Exhibition.OptionalReward.GetRow(i));
            }
        }
    }

    /// <summary>
    /// Toggle names encode the category. "btnCAT_2" splits on '_' into "btnCAT" and "2", and index
    /// 1 is converted to an int and cast to the enum. A name without a numeric second part makes
    /// Convert.ToInt32 throw.
    /// </summary>
    private void InitCategoryToggles()
    {
        m_CatToggleGrp = FindElement<ToggleGroup>("cat_grp");

        if (m_CatToggleGrp != null)
        {
            Toggle[] itoggles = m_CatToggleGrp.gameObject.GetComponentsInChildren<Toggle>();

            if (itoggles[0] != null)
            {
                // The first toggle is switched on before any listener is attached, so no
                // OnCatChanged runs during setup.
                itoggles[0].isOn = true;
            }

            foreach (var itoggle in itoggles)
            {
                var catName = itoggle.name.Split(new char[] { '_' });

                EExhibitionAssignCategory cat = (EExhibitionAssignCategory)System.Convert.ToInt32(catName[1]);

                m_CategoryToggles[cat] = itoggle;

                // The listener ignores the isOn argument; OnCatChanged reads the group's active
                // toggle instead, so on and off events are handled alike.
                itoggle.onValueChanged.AddListener((bool isOn) => OnCatChanged());
                UpdateNewItemsFlagOnCategoryToggle(itoggle);
            }
        }
    }

    /// <summary>
    /// Acts only on toggles named "btnCAT_"; isNewItems is false here, so the Icon_NEW child is
    /// always hidden.
    /// </summary>
    public void UpdateNewItemsFlagOnCategoryToggle(Toggle _toggle)
    {                
        if (_toggle.name.StartsWith("btnCAT_"))
        {
            int cat = System.Convert.ToInt32(_toggle.name.Split(new char[] { '_' })[1]);

            bool isNewItems = false;

            RectTransform iconNew = CUnityUtils.FindScript<RectTransform>(_toggle.gameObject, "Icon_NEW");
            iconNew.gameObject.SetActive(isNewItems);                                              
        }
    }

    public void SetCategoryToggleActive(EExhibitionAssignCategory _cat)
    {
        // The toggle is found by name from the enum's integer value, so category value 3 looks up
        // "btnCAT_3".
        var toggle = FindElement<Toggle>("btnCAT_" + (int)_cat);

        // Setting isOn fires the toggle's listener. A toggle that is already on raises no change
        // event, so the else branch calls OnCatChanged itself.
        if (!toggle.isOn)
        {
            toggle.isOn = true;
        }
        else //if toggle was on anyway, trigger category changed
        {
            OnCatChanged();
        }
    }

    /// <summary>
    /// Several toggles can fire during one switch, and each call reads the group's first active
    /// toggle. The early return on an unchanged category means ChangeCategory runs once per real
    /// change.
    /// </summary>
    public void OnCatChanged()
    {
        var toggles = m_CatToggleGrp.ActiveToggles().GetEnumerator();

        toggles.MoveNext();
        var itoggle = toggles.Current;

        if (itoggle.name.StartsWith("btnCAT_"))
        {
            var catName = itoggle.name.Split(new char[] { '_' });

            EExhibitionAssignCategory cat = (EExhibitionAssignCategory)System.Convert.ToInt32(catName[1]);

            // m_iCurCat starts as UNINITIALIZED, so the first call after start never returns here.
            if (m_iCurCat == cat)
            {
                return;
            }

            CDralaviaDebug.Log("OnCatChanged: " + itoggle.name + " isOn: " + itoggle.isOn);

            UpdateNewItemsFlagOnCategoryToggle(itoggle);
            ChangeCategory(cat);            
        }        
    }

    /// <summary>
    /// m_iCurCat is set first because the drop slot's UpdateVisuals reads CurrentCategory. The
    /// horse selector scrolls to the selected horse; the item shop is filled with the chosen
    /// category.
    /// </summary>
    private void ChangeCategory(EExhibitionAssignCategory _cat)
    {
        m_iCurCat = _cat;

        if (m_iCurCat == EExhibitionAssignCategory.HORSE)
        {
            m_assignHorseComponent.ScrollToSelected();
            m_assignHorseComponent.Active = true;
            m_assignItemComponent.Active = false;
        }
        else
        {
            m_assignHorseComponent.Active = false;
            m_assignItemComponent.Active = true;
            m_assignItemComponent.InitCategory(_cat);
        }
        m_dropComponent.UpdateVisuals();
    }

    /// <summary>
    /// The drop position is not used. Assigning a horse can change requirement results and which
    /// item toggles are shown, so both are refreshed.
    /// </summary>
    private void OnHorseDropped(CEntityHorse _horse, Vector2 _pos)
    {
        ExhibitionLink.Horse = _horse;
        m_winChanceBarComponent.UpdateVisuals();
        m_dropComponent.UpdateVisuals();
        UpdateRequirements();
        UpdateCategoryVisibility();
    }

    public CEntityHorse GetSelectedHorse()
    {
        return ExhibitionLink.Horse;
    }
        
    /// <summary>
    /// Owned items, those with an inventory amount above zero, are equipped at once. Otherwise the
    /// item is stored for the asynchronous buy-chain callback, and the dialog always asks before
    /// buying, with the item's cost table and required level.
    /// </summary>
    private void OnItemDropped(CExhibitionItemDescription _itemDesc, Vector2 _pos)
    {
        // if we already have an item -> equip it
        bool alreadyBought = CExhibitionInventoryManager.Instance.GetItemAmount(_itemDesc.m_Id) > 0;
        if (alreadyBought)
        {
            EquipItem(_itemDesc);
            return;
        }

        // buy and equip item otherwise

        m_itemCurrentlyBeingBought = _itemDesc;

        var askSetting = CDialogHelper.eBUYCHAIN_PREASK_METHOD.ALLWAYS_ASK;

        CResourceTable costTable = _itemDesc.m_ConstructionDesc.resourceCosts;

        int numlevels = _itemDesc.m_ConstructionDesc.m_RequiredLevel;

        CDialogHelper.HandleBuyChain(askSetting,
            803114, numlevels, costTable, null,
            OnItemBuyChainResult);
    }

    /// <summary>
    /// The slot comes from the item's own EquipSlot, not the current category. The shop is filled
    /// again afterwards so that its entries reflect the new equipment.
    /// </summary>
    private void EquipItem(CExhibitionItemDescription _itemDesc)
    {        
        ExhibitionLink.SetItemInSlot(_itemDesc.EquipSlot, _itemDesc.m_Id);
        m_winChanceBarComponent.UpdateVisuals();
        m_dropComponent.UpdateVisuals();
        UpdateRequirements();
        m_assignItemComponent.InitCategory(m_iCurCat);
    }

    /// <summary>
    /// Only a confirmed result is handled. Resources are checked again against the dialog's cost
    /// table; if any cost rows are missing, nothing is bought. Otherwise the costs are consumed,
    /// ItemAmountIncreasePerBuy is added to the inventory, and the item from the last drop is
    /// equipped.
    /// </summary>
    private void OnItemBuyChainResult(CDialogResult _result)
    {
        if (_result.m_bOk)
        {
            CBuyDialogParams BuyParams = (CBuyDialogParams)_result.m_DialogParams;

            CResourceTable missedCosts = CPlayerManager.Instance.CheckResources(BuyParams.m_CostTable);
            if (missedCosts.HasRows())
            {
                return;
            }

            CPlayerManager.Instance.ConsumeResources(BuyParams.m_CostTable, new CResourceKPI(EKPIReason.REASON_EXHIB_ITEM_BOUGHT, -1, m_itemCurrentlyBeingBought.m_Id));
                            
            int amountToAdd = CExhibitionManager.Instance.ItemAmountIncreasePerBuy;

            CResourceKPI kpi_item = new CResourceKPI(EKPIReason.REASON_EXHIB_ITEM_BOUGHT);
            CExhibitionInventoryManager.Instance.AddItemAmount(m_itemCurrentlyBeingBought.m_Id, amountToAdd, kpi_item);

            // buy & equip at once
            EquipItem(m_itemCurrentlyBeingBought);
        }
    }       
	
	//---------------------------------------------------------------
	// CUserInputLogic overrides
	
	public override void OnUGuiButtonReleased(UnityEngine.UI.Selectable _Button, string _EventIdentifier)
	{
		base.OnUGuiButtonReleased(_Button, _EventIdentifier);
		// Only "btn_close" is handled here; it hides the menu through CloseSelf.
		if (_EventIdentifier == "btn_close")
        {     
            CloseSelf();
        }
	}

    /// <summary>
    /// Clones the hidden template at x = -3000, wraps the clone in a requirement element and
    /// returns it. The caller must reparent and position it and add it as a GUI component, as
    /// InitRequirements does.
    /// </summary>
    public CGuiExhibitionRequirement CreateRequirementElement(CExhibitionRequirement _req)
    {
        const float x = -3000;
        const float y = 0;
        const float z = 0;

        GameObject cloneElem = (GameObject)Object.Instantiate(m_reqTemplate.gameObject, new Vector3(x, y, z), new Quaternion());
        CDralaviaDebug.Assert(cloneElem != null, "GuiExhibitionRequirement template could not be instantiated.");
        var templ = cloneElem.GetComponent<RectTransform>();
        CDralaviaDebug.Assert(templ != null, "GuiExhibitionRequirement Template missing a RectTransform component.");

        CGuiExhibitionRequirement req = new CGuiExhibitionRequirement(_req);
        req.Init(this, templ);

        return req;
    }

    /// <summary>
    /// Starts as UNINITIALIZED so that the first category selection is never treated as unchanged.
    /// </summary>
    private EExhibitionAssignCategory m_iCurCat = EExhibitionAssignCategory.UNINITIALIZED;
    private CExhibitionEquipmentMenuParams m_Params;
    /// <summary>
    /// Filled from toggle names in InitCategoryToggles and read by UpdateCategoryVisibility.
    /// </summary>
    private Dictionary<EExhibitionAssignCategory, Toggle> m_CategoryToggles = new Dictionary<EExhibitionAssignCategory, Toggle>();
    /// <summary>
    /// Three entries, matching the three loop passes in InitRequirements and UpdateRequirements.
    /// </summary>
    private CGuiExhibitionRequirement[] m_guiRequirements = new CGuiExhibitionRequirement[3];
    private RectTransform[] m_guiRequirementRoots = new RectTransform[3];
    private RectTransform m_reqTemplate = null;

    CCMonoBehaviour.CGuiResourceList m_feeList = null;
    CCMonoBehaviour.CGuiResourceList m_rewardList = null;
    CCMonoBehaviour.CGuiResourceList m_optionalRewardList = null;
    
    
    private ToggleGroup m_CatToggleGrp = null;

    private CExhibitionAssignItemComponent m_assignItemComponent = null;
    private CExhibitionAssignHorseComponent m_assignHorseComponent = null;
    private CExhibitionEquipmentDropComponent m_dropComponent = null;
    private CExhibitionWinChanceBarComponent m_winChanceBarComponent = null;
    /// <summary>
    /// Holds the dropped item between opening the buy dialog and its result callback; a later drop
    /// of an unowned item replaces it.
    /// </summary>
    private CExhibitionItemDescription m_itemCurrentlyBeingBought = null;
}
