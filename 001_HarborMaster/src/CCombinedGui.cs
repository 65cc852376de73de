/*
 * Runs a single popup GUI that holds one scrolling list plus six panels, and the open mode in its
 * params decides which panel is active. OpenCombinedGui either creates the screen through the
 * logic manager or, when one is already up, hands it new params that are applied through a reopen
 * animation. The animation helper reports its state changes back to NotifyAnimStateChange, which
 * passes them to the panels, closes the screen on STATE_CLOSED and swaps in the pending params on
 * STATE_WAITREOPEN. Drop and wish events from the game world, and the static horse-move queries,
 * are routed to the panel that matches the current open mode. They are ignored once closing has
 * cleared m_Params.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CCombinedGui : CGuiLogicBaseScreenSpaceCamera
{
    public CCombinedGui()
    {
        base.Scene = "CombinedGuis";
        IsPopup = true;
        // Automatic scene removal is off, so teardown goes through CloseSelf, which clears the
        // list before asking the logic manager to remove this logic.
        SceneAutoRemove = false;
    }

    /// <summary>
    /// Set in OnStart and cleared in OnEnd, so a non-null value means a screen is running;
    /// OpenCombinedGui and the static API depend on it.
    /// </summary>
    public static CCombinedGui CurrentInstance;
    /// <summary>
    /// Params of the current mode, set by OnParams. CloseSelf sets this to null, and every event
    /// handler and static query treats null as a close already in progress.
    /// </summary>
    public CCombinedGuiParams m_Params;
    /// <summary>
    /// Holds the next params from OnReopen until the animation reaches STATE_WAITREOPEN and
    /// ProcessReopen applies them.
    /// </summary>
    public CCombinedGuiParams m_ReopenParams;

    private CCombinedAnimHelper m_AnimHelper;
    private CCombinedGuiListComponent m_ListComponent;
    private CCombinedGuiBuildingShopComponent m_BuildingShopComponent;
    private CCombinedGuiBuildingUpgradeShopComponent m_BuildingUpgradeShopComponent;
    private CCombinedGuiHorseMoveComponent m_HorseMoveComponent;
    private CCombinedGuiHorseShopComponent m_HorseShopComponent;
    private CCombinedGuiReceptionComponent m_ReceptionComponent;
    private CCombinedGuiPersonalShopComponent m_PersonalShopComponent;

    /// <summary>
    /// With no running instance, a new logic is created. Otherwise the running screen is
    /// redirected: for example, asking for the horse shop while the building shop is open stores
    /// the new params, starts STATE_REOPEN and cancels any queued removal. Reopening while closed
    /// or closing throws, because that instance is already on its way out.
    /// </summary>
    public static void OpenCombinedGui(CCombinedGuiParams _param)
    {
        if (CurrentInstance != null)
        {
            if (CurrentInstance.AnimHelper.CurState == CCombinedAnimHelper.eANIM_STATE.STATE_CLOSED || CurrentInstance.AnimHelper.CurState == CCombinedAnimHelper.eANIM_STATE.STATE_CLOSING)
            {
                throw new GameConfigException("REOPEN COMBINED GUI IN CLOSED OR CLOSING STATE NOT SUPPORTED !!!");
            }
            //attach to current instance
            CurrentInstance.OnReopen(_param);
            //remove from logic manager remove queue, to prevent scene cleanup / object deletion 
            CLogicManager.Instance.RemoveLogicCommandRemove<CCombinedGui>();
        }
        else
        {
            // OnStart dereferences m_Params, so these params must reach OnParams before OnStart
            // runs.
            CLogicManager.Instance.AddLogic<CCombinedGui>(_param);
        }
    }

    public CCombinedGuiListComponent ListComponent
    {
        get
        {
            return m_ListComponent;
        }
    }

    public CCombinedGuiParams Params
    {
        get
        {
            return m_Params;
        }
    }

    public CCombinedAnimHelper AnimHelper
    {
        get
        {
            return m_AnimHelper;
        }
    }

    public override void OnParams(CLogicParams _Params)
    {
        // Params of any other type leave m_Params null through the "as" cast.
        m_Params = _Params as CCombinedGuiParams;
        base.OnParams(_Params);
    }

    /// <summary>
    /// Forwards the new state to each panel that is active. On STATE_OPEN it also goes to the panel
    /// that matches OpenMode even if that panel is not yet active, so that panel sees the open even
    /// though it was only pre-activated in OnStart. Only after that does it act on closing and
    /// reopen states.
    /// </summary>
    public void NotifyAnimStateChange(CCombinedAnimHelper.eANIM_STATE _newState)
    {
        if (m_BuildingShopComponent != null)
        {
            if (m_BuildingShopComponent.Active || (_newState == CCombinedAnimHelper.eANIM_STATE.STATE_OPEN && m_Params.OpenMode == CCombinedGuiParams.EOPENMODE.eOpenBldShop))
            {
                m_BuildingShopComponent.NotifyAnimStateChange(_newState);
            }
        }
        if (m_BuildingUpgradeShopComponent != null)
        {
            if (m_BuildingUpgradeShopComponent.Active || (_newState == CCombinedAnimHelper.eANIM_STATE.STATE_OPEN && m_Params.OpenMode == CCombinedGuiParams.EOPENMODE.eOpenBldUpgrade))
            {
                m_BuildingUpgradeShopComponent.NotifyAnimStateChange(_newState);
            }
        }
        if (m_PersonalShopComponent != null)
        {
            if (m_PersonalShopComponent.Active || (_newState == CCombinedAnimHelper.eANIM_STATE.STATE_OPEN && m_Params.OpenMode == CCombinedGuiParams.EOPENMODE.eOpenPersonalShop))
            {
                m_PersonalShopComponent.NotifyAnimStateChange(_newState);
            }
        }
        if (m_ReceptionComponent != null)
        {
            if (m_ReceptionComponent.Active || (_newState == CCombinedAnimHelper.eANIM_STATE.STATE_OPEN && m_Params.OpenMode == CCombinedGuiParams.EOPENMODE.eOpenReception))
            {
                m_ReceptionComponent.NotifyAnimStateChange(_newState);
            }
        }
        if (m_HorseShopComponent != null)
        {
            if (m_HorseShopComponent.Active || (_newState == CCombinedAnimHelper.eANIM_STATE.STATE_OPEN && m_Params.OpenMode == CCombinedGuiParams.EOPENMODE.eOpenHorseShop))
            {
                m_HorseShopComponent.NotifyAnimStateChange(_newState);
            }
        }
        if (m_HorseMoveComponent != null)
        {
            if (m_HorseMoveComponent.Active || (_newState == CCombinedAnimHelper.eANIM_STATE.STATE_OPEN && m_Params.OpenMode == CCombinedGuiParams.EOPENMODE.eOpenHorseMove))
            {
                m_HorseMoveComponent.NotifyAnimStateChange(_newState);
            }
        }

        // This runs after the panels have been notified, because CloseSelf sets m_Params to null
        // and the mode checks above read it.
        switch (_newState)
        {
            case CCombinedAnimHelper.eANIM_STATE.STATE_CLOSED:
                CloseSelf();
                break;
            case CCombinedAnimHelper.eANIM_STATE.STATE_WAITREOPEN:
                ProcessReopen();
                break;
        }
    }

    public override void OnStart()
    {
        base.OnStart();

        // Set first so that the static API and OpenCombinedGui can find this screen while the
        // components are being built.
        CurrentInstance = this;

        // The animator is looked up by scene path, so the "CombinedGuis" scene objects must
        // already exist when OnStart runs.
        m_AnimHelper = new CCombinedAnimHelper(this, GameObject.Find("CombinedGuis/Root").GetComponent<Animator>());

        m_ListComponent = new CCombinedGuiListComponent();
        // The list is always initialised with the same flags whatever the mode, unlike the panels
        // below.
        m_ListComponent.Init(this, FindTransform("PanelList"), false, true);
        AddGuiComponent(m_ListComponent);
        m_ListComponent.ActivateScrollRect(true);

        m_BuildingShopComponent = new CCombinedGuiBuildingShopComponent();
        // Each panel gets the pair (!bActive, bActive), and only the panel that matches OpenMode
        // gets true. The building shop uses Init while the others use InitPreActive.
        bool bActive = (m_Params.OpenMode == CCombinedGuiParams.EOPENMODE.eOpenBldShop);
        m_BuildingShopComponent.Init(this, FindTransform("PanelBuildingShop"), !bActive, bActive);
        AddGuiComponent(m_BuildingShopComponent);

        m_BuildingUpgradeShopComponent = new CCombinedGuiBuildingUpgradeShopComponent();
        bActive = (m_Params.OpenMode == CCombinedGuiParams.EOPENMODE.eOpenBldUpgrade);
        m_BuildingUpgradeShopComponent.InitPreActive(this, FindTransform("PanelBuildingUpgrade"), !bActive, bActive);
        AddGuiComponent(m_BuildingUpgradeShopComponent);

        m_HorseMoveComponent = new CCombinedGuiHorseMoveComponent();
        bActive = (m_Params.OpenMode == CCombinedGuiParams.EOPENMODE.eOpenHorseMove);
        m_HorseMoveComponent.InitPreActive(this, FindTransform("PanelHorseMove"), !bActive, bActive);
        AddGuiComponent(m_HorseMoveComponent);

        m_HorseShopComponent = new CCombinedGuiHorseShopComponent();
        bActive = (m_Params.OpenMode == CCombinedGuiParams.EOPENMODE.eOpenHorseShop);
        m_HorseShopComponent.InitPreActive(this, FindTransform("PanelHorseShop"), !bActive, bActive);
        AddGuiComponent(m_HorseShopComponent);

        m_ReceptionComponent = new CCombinedGuiReceptionComponent();
        bActive = (m_Params.OpenMode == CCombinedGuiParams.EOPENMODE.eOpenReception);
        m_ReceptionComponent.InitPreActive(this, FindTransform("PanelReception"), !bActive, bActive);
        AddGuiComponent(m_ReceptionComponent);

        m_PersonalShopComponent = new CCombinedGuiPersonalShopComponent();
        bActive = (m_Params.OpenMode == CCombinedGuiParams.EOPENMODE.eOpenPersonalShop);
        m_PersonalShopComponent.InitPreActive(this, FindTransform("PanelPersonalShop"), !bActive, bActive);
        AddGuiComponent(m_PersonalShopComponent);

        // Both extra roots start hidden. The switch below turns one back on for the upgrade and
        // horse-move modes.
        FindTransform("RootAdditionalUpgradeShop").gameObject.SetActive(false);
        FindTransform("RootAdditionalHorseMove").gameObject.SetActive(false);

        // eOpenBldShop needs no case here because its panel was already set up as active above.
        // Test mode fills the list with sample data, and initial preload only preloads list
        // instances; OnUpdate then closes the screen on its first frame.
        switch (m_Params.OpenMode)
        {

            case CCombinedGuiParams.EOPENMODE.eOpenTest:
                TestFillList();
                break;
            case CCombinedGuiParams.EOPENMODE.eOpenBldUpgrade:
                FindTransform("RootAdditionalUpgradeShop").gameObject.SetActive(true);
                break;
            case CCombinedGuiParams.EOPENMODE.eOpenHorseShop:
                break;
            case CCombinedGuiParams.EOPENMODE.eOpenHorseMove:
                FindTransform("RootAdditionalHorseMove").gameObject.SetActive(true);
                break;
            case CCombinedGuiParams.EOPENMODE.eOpenReception:
                break;
            case CCombinedGuiParams.EOPENMODE.eOpenPersonalShop:
                break;
            case CCombinedGuiParams.EOPENMODE.eOpenInitialPreload:
                m_ListComponent.PreloadListInstances();
                break;
        }
    }

    /// <summary>
    /// Only records the params and starts the reopen animation, so the old panel stays visible
    /// until the helper reaches STATE_WAITREOPEN.
    /// </summary>
    private void OnReopen(CCombinedGuiParams _Params)
    {
        m_ReopenParams = _Params;
        m_AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_REOPEN);
    }

    /// <summary>
    /// Applies the pending params as a clean slate: it replaces m_Params, turns off all six panels,
    /// hides both extra roots, empties the list and resets the scroll size, then turns on only the
    /// panel for the new mode. Unlike OnStart, the building shop is activated here by setting
    /// Active directly.
    /// </summary>
    private void ProcessReopen()
    {
        OnParams(m_ReopenParams);
        
        m_BuildingShopComponent.Active = false;
        m_BuildingUpgradeShopComponent.Active = false;
        m_HorseMoveComponent.Active = false;
        m_HorseShopComponent.Active = false;
        m_ReceptionComponent.Active = false;
        m_PersonalShopComponent.Active = false;

        FindTransform("RootAdditionalUpgradeShop").gameObject.SetActive(false);
        FindTransform("RootAdditionalHorseMove").gameObject.SetActive(false);

        m_ListComponent.ClearList();
        m_ListComponent.InitScrollRectSize();

        switch (m_Params.OpenMode)
        {
            case CCombinedGuiParams.EOPENMODE.eOpenTest:
                TestFillList();
                break;
            case CCombinedGuiParams.EOPENMODE.eOpenBldShop:
                m_BuildingShopComponent.Active = true;
                break;
            case CCombinedGuiParams.EOPENMODE.eOpenBldUpgrade:
                FindTransform("RootAdditionalUpgradeShop").gameObject.SetActive(true);
                m_BuildingUpgradeShopComponent.Active = true;
                break;
            case CCombinedGuiParams.EOPENMODE.eOpenHorseShop:
                m_HorseShopComponent.Active = true;
                break;
            case CCombinedGuiParams.EOPENMODE.eOpenHorseMove:
                FindTransform("RootAdditionalHorseMove").gameObject.SetActive(true);
                m_HorseMoveComponent.Active = true;
                break;
            case CCombinedGuiParams.EOPENMODE.eOpenReception:
                m_ReceptionComponent.Active = true;
                break;
            case CCombinedGuiParams.EOPENMODE.eOpenPersonalShop:
                m_PersonalShopComponent.Active = true;
                break;
            case CCombinedGuiParams.EOPENMODE.eOpenInitialPreload:
                // Preload mode is accepted only on the first open through OnStart, never through a
                // reopen.
                throw new GameConfigException("Inital Preload On Reload not Supported !!!");
        }
    }

    /// <summary>
    /// Builds a sample list. It adds every entry of the "Buildings1" shop category as a building
    /// entry, then one header, then a freshly generated random shop horse list, then a second
    /// header, then every horse entity as an assign entry. Finally it lays out the list and starts
    /// the open animation.
    /// </summary>
    public void TestFillList()
    {
        CCombinedGiftHeaderParam stableHeader = new CCombinedGiftHeaderParam(8020);
        CCombinedGiftHeaderParam placeableHeader = new CCombinedGiftHeaderParam(8022);

        List<IShopItemDescription> buildings = CSingleton<CShopDataCache>.GetInstance().GetAllEntitiesInCategoryOrNull("Buildings1");
        // Each shop item is cast to CEntityDescription by the foreach, then to the stationary type
        // for the entry.
        foreach (CEntityDescription item in buildings)
        {
            CCombinedBuildingListEntryParam entryParam = new CCombinedBuildingListEntryParam();
            entryParam.InitBldEntry(item as CEntityDescriptionStationary, true);
            m_ListComponent.AddListElement<CCombinedBuildingListEntry>(entryParam);
        }
        
        m_ListComponent.AddListElement<CCombinedGiftHeaderListEntry>(placeableHeader);

        List<CHorseRandomProperty> RandomHorsesInShop = CStaticDataManager.Instance.GetHorseParamManager().GenerateRandomShop();
        foreach (var item in RandomHorsesInShop)
        {
            CHorseEntryParam param = new CHorseEntryParam();
            param.InitForHorseShop(item);
            m_ListComponent.AddListElement<CCombinedHorseListEntry>(param);
        }

        m_ListComponent.AddListElement<CCombinedGiftHeaderListEntry>(stableHeader);

        List<CEntityHorse> horsesInStables = CEntityManager.Instance.GetAllEntitiesOfType<CEntityHorse>();
        List<CEntityStable> stables = CEntityManager.Instance.GetAllEntitiesOfType<CEntityStable>();

        CAssignHorseParam assignTrainingParam = new CAssignHorseParam();
        assignTrainingParam.m_eMode = CAssignHorseParam.EMODE.ASSIGN_TRAINING_OPEN;

        CAssignHorseParam assignWishParam = new CAssignHorseParam();
        assignWishParam.m_eMode = CAssignHorseParam.EMODE.ASSIGN_WISH;
        // When at least one stable exists, the param created for wishes is turned into a stable
        // assignment to the first stable, with no wish link and no source character. With no
        // stables it stays ASSIGN_WISH with its default fields.
        if (stables.Count > 0)
        {
            assignWishParam.m_eMode = CAssignHorseParam.EMODE.ASSIGN_STABLE;
            assignWishParam.m_WishLink = null;
            assignWishParam.m_SourceCharacter = null;
            assignWishParam.m_DestinationBuilding = stables[0];
        }

        int i = 0;
        foreach (var item in horsesInStables)
        {
            CHorseEntryParam param = new CHorseEntryParam();
            // Horses alternate by index: horses 0, 1 and 2 get the wish/stable param, the training
            // param and the wish/stable param. The two param objects are shared by all entries
            // that use them.
            if ((i % 2) == 0)
            {
                param.InitForAssign(item, assignWishParam);
            }
            else
            {
                param.InitForAssign(item, assignTrainingParam);
            }
            m_ListComponent.AddListElement<CCombinedHorseListEntry>(param);
            ++i;
        }

        // Layout runs once after all entries are added, and only then does the open animation
        // start.
        m_ListComponent.LayoutList();
        m_AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_OPEN);
    }

    public override void OnEnd()
    {
        base.OnEnd();
        // Clearing the static lets the next OpenCombinedGui create a fresh instance instead of
        // reopening this one.
        CurrentInstance = null;
    }

    public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);
        // Only "btn_close" is handled here. It starts the closing animation, and the actual
        // removal happens later, when the helper reports STATE_CLOSED.
        if (_EventIdentifier == "btn_close")
        {
            m_AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_CLOSING);
        }
    }

    public void Show()
    {
        // Only toggles the canvas; the animation state and params are left unchanged.
        ScreenSpaceCanvas.enabled = true;
    }

    public void Hide()
    {
        ScreenSpaceCanvas.enabled = false;
    }

    /// <summary>
    /// Clears the list, asks the logic manager to remove this logic, tells the upgrade panel it is
    /// done only in upgrade mode, and finally sets m_Params to null. OpenMode is read before that
    /// last step, so the order matters.
    /// </summary>
    private void CloseSelf()
    {
        m_ListComponent.ClearList();
        //clear Gui Components on other way. CGuiLogicBase on remove removes all child Objecs, which we do not want here !!!
        CLogicManager.Instance.RemoveLogic(this);
        if (m_Params.OpenMode == CCombinedGuiParams.EOPENMODE.eOpenBldUpgrade && m_BuildingUpgradeShopComponent != null)
        {
            m_BuildingUpgradeShopComponent.OnCloseDone();
        }
        m_Params = null;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        // The animation helper advances every frame, and its state changes return through
        // NotifyAnimStateChange.
        m_AnimHelper.OnUpdate();

        // In preload mode the first update builds the street cache from the first GUI screen and
        // closes at once. CloseSelf sets m_Params to null, so this block runs only once.
        if (m_Params != null && m_Params.OpenMode == CCombinedGuiParams.EOPENMODE.eOpenInitialPreload)
        {
            m_BuildingShopComponent.InitStreetCache(GuiScreens[0].transform);
            CloseSelf();
        }
    }

    //########################################### Communication to Streets & Buildings ######################################

    public void OnDropPersonal(CEntityPersonal _personal, CEntityPersonalBuilding _personalBld, bool bValidDrop)
    {
        if (m_Params == null) //happens when close animation already in progress
        {
            return;
        }
        // Drops that arrive while another mode is open are ignored.
        if (m_Params.OpenMode == CCombinedGuiParams.EOPENMODE.eOpenPersonalShop)
        {
            m_PersonalShopComponent.OnDropPersonal(_personal, _personalBld, bValidDrop);
        }
    }

    /// <summary>
    /// Passed on only in reception mode; other modes ignore the drop.
    /// </summary>
    public void OnReceptionCustomerDrop(bool bIsApplied, CEntityStationary _station)
    {
        if (m_Params == null) //happens when close animation already in progress
        {
            return;
        }
        if (m_Params.OpenMode == CCombinedGuiParams.EOPENMODE.eOpenReception)
        {
            m_ReceptionComponent.OnReceptionCustomerDrop(bIsApplied, _station);
        }
    }

    /// <summary>
    /// Unlike the other handlers, a call made while a different mode is open throws instead of
    /// being ignored.
    /// </summary>
    public void TryBuyHudSlotArrow(int _horseIdx, CEntityStable _stable)
    {
        if (m_Params == null) //happens when close animation already in progress
        {
            return;
        }
        if (m_Params.OpenMode == CCombinedGuiParams.EOPENMODE.eOpenHorseShop)
        {
            m_HorseShopComponent.TryBuyHudSlotArrow(_horseIdx, _stable);
        }
        else
        {
            throw new GameConfigException("Horse Shop is not Open !!!");
        }
    }

    /// <summary>
    /// Passed on only while the horse shop is open.
    /// </summary>
    public void OnDropShopHorse(CEntityCharacter _char, CEntityStable _stable, bool bValidDrop)
    {
        if (m_Params == null) //happens when close animation already in progress
        {
            return;
        }
        if (m_Params.OpenMode == CCombinedGuiParams.EOPENMODE.eOpenHorseShop)
        {
            m_HorseShopComponent.OnDropShopHorse(_char, _stable, bValidDrop);
        }
    }

    /// <summary>
    /// The three horse-drop handlers share the same OnDropHorse call and differ only in the assign
    /// mode they accept: stable here, either training mode below, and wish after that. For any
    /// given params, at most one of them forwards a drop.
    /// </summary>
    public void OnDropHorseStable(CEntityCharacter _char, CEntityStationaryWithSlots _bld, bool bValidDrop)
    {
        if (m_Params == null) //happens when close animation already in progress
        {
            return;
        }
        if (m_Params.OpenMode == CCombinedGuiParams.EOPENMODE.eOpenHorseMove && m_Params.AssignHorseParam.m_eMode == CAssignHorseParam.EMODE.ASSIGN_STABLE)
        {
            m_HorseMoveComponent.OnDropHorse(_char, _bld, bValidDrop);
        }
    }

    public void OnDropHorseTraining(CEntityCharacter _char, CEntityStationaryWithSlots _bld, bool bValidDrop)
    {
        if (m_Params == null) //happens when close animation already in progress
        {
            return;
        }
        if (m_Params.OpenMode == CCombinedGuiParams.EOPENMODE.eOpenHorseMove )
        {
            if (m_Params.AssignHorseParam.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_CLOSED
                || m_Params.AssignHorseParam.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_OPEN)
            {
                m_HorseMoveComponent.OnDropHorse(_char, _bld, bValidDrop);
            }
        }
    }

    public void OnDropHorseCombinedWish(CEntityCharacter _char, CEntityStationaryWithSlots _bld, bool bValidDrop)
    {
        if (m_Params == null) //happens when close animation already in progress
        {
            return;
        }
        if (m_Params.OpenMode == CCombinedGuiParams.EOPENMODE.eOpenHorseMove && m_Params.AssignHorseParam.m_eMode == CAssignHorseParam.EMODE.ASSIGN_WISH)
        {
            m_HorseMoveComponent.OnDropHorse(_char, _bld, bValidDrop);
        }
    }
    /// <summary>
    /// Passed on only in reception mode.
    /// </summary>
    public void NotifyReceptionChange()
    {
        if (m_Params == null) //happens when close animation already in progress
        {
            return;
        }
        if (m_Params.OpenMode == CCombinedGuiParams.EOPENMODE.eOpenReception)
        {
            m_ReceptionComponent.NotifyReceptionChange();
        }
    }
    
    //move horse:
    public void NotifyCharWishChanged(CCharacterWish _charWish)
    {
        // In horse-move mode this is forwarded whatever the assign mode is, unlike the drop
        // handlers above.
        if (m_Params == null) //happens when close animation already in progress
        {
            return;
        }
        if (m_Params.OpenMode == CCombinedGuiParams.EOPENMODE.eOpenHorseMove)
        {
            m_HorseMoveComponent.NotifyCharWishChanged(_charWish);
        }
    }

    //################################### Horse Move Static API ######################################

    public static CEntityStationaryWithSlots GetWishDestinationBuilding()
    {
        // Returns null when no screen exists or it is already closing. It throws when the screen
        // is open in another mode, or in horse-move mode with an assign mode other than
        // ASSIGN_WISH; for example, ASSIGN_STABLE reaches the final throw.
        if (CurrentInstance == null)
        {
            return null;
        }
        if (CurrentInstance.m_Params == null)
        {
            return null;
        }
        if (CurrentInstance.m_Params.OpenMode != CCombinedGuiParams.EOPENMODE.eOpenHorseMove)
        {
            throw new GameConfigException("Horse Move not Open to Request Wish Destination Building!");
        }
        if (CurrentInstance.m_Params.AssignHorseParam.m_eMode == CAssignHorseParam.EMODE.ASSIGN_WISH)
        {
            return CurrentInstance.m_Params.AssignHorseParam.m_DestinationBuilding;
        }
        throw new GameConfigException("Horse Move not Open in Assign combined Wish mode to Request Wish Destination Building!");
    }

    /// <summary>
    /// Follows the same null and throw rules as GetWishDestinationBuilding. The "as" cast returns
    /// null when the source character is not a CEntityHuman.
    /// </summary>
    public static CEntityHuman GetWishSourceCharacter()
    {
        if (CurrentInstance == null)
        {
            return null;
        }
        if (CurrentInstance.m_Params == null)
        {
            return null;
        }
        if (CurrentInstance.m_Params.OpenMode != CCombinedGuiParams.EOPENMODE.eOpenHorseMove)
        {
            throw new GameConfigException("Horse Move not Open to Request Wish Source Character!");
        }
        if (CurrentInstance.m_Params.AssignHorseParam.m_eMode == CAssignHorseParam.EMODE.ASSIGN_WISH)
        {
            return CurrentInstance.m_Params.AssignHorseParam.m_SourceCharacter as CEntityHuman;
        }
        throw new GameConfigException("Horse Move not Open in Assign combined Wish mode to Request Wish Source Character!");
    }

    /// <summary>
    /// Accepts both training modes, ASSIGN_TRAINING_OPEN and ASSIGN_TRAINING_CLOSED; any other
    /// assign mode while horse move is open throws.
    /// </summary>
    public static CEntityStationaryWithSlots GetTrainingDestinationBuilding()
    {
        if (CurrentInstance == null)
        {
            return null;
        }
        if (CurrentInstance.m_Params == null)
        {
            return null;
        }
        if (CurrentInstance.m_Params.OpenMode != CCombinedGuiParams.EOPENMODE.eOpenHorseMove)
        {
            throw new GameConfigException("Horse Move not Open to Request Training Destination Building!");
        }
        if (CurrentInstance.m_Params.AssignHorseParam.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_OPEN || CurrentInstance.m_Params.AssignHorseParam.m_eMode == CAssignHorseParam.EMODE.ASSIGN_TRAINING_CLOSED)
        {
            return CurrentInstance.m_Params.AssignHorseParam.m_DestinationBuilding;
        }
        throw new GameConfigException("Horse Move not Open in Training mode to Request Training Destination Building!");
    }

    public string GetAnimHelperState()
    {
        // Returns the enum member name, for example "STATE_OPEN". It dereferences m_AnimHelper, so
        // it must not be called before OnStart.
        return m_AnimHelper.CurState.ToString();
    }
}
