/*
 * Runs the horse tab of a combined GUI. It lists either randomly generated shop horses or horses
 * stored in the garage, lets the player select one, and turns a drag or a HUD-slot shortcut into a
 * temporary horse entity placed on a stable. OnActivate registers the selection filter and
 * empty-click handler, builds the category toggles and list, and adds HUD slots above stables;
 * OnDeactivate undoes this. A valid drop leads to DoRenameStep, whose result returns through
 * FinishedNameInput into BuyChainResultCallback, which keeps or discards the horse. m_iCurCat,
 * m_CreatedHorseTableId and m_CreatedHorse are shared along this chain, because the stored index
 * is read against whichever list the current category selects.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class CCombinedGuiHorseShopComponent : CGuiLogicComponent
{
    //catprefix for statistics
    public static string CategoriesPrefix = "Horse";

    //Parent Object
    public CCombinedGui ParentLogic
    {
        // The `as` cast yields null when the owning logic is not a CCombinedGui, so every
        // ParentLogic and Params access here assumes this component is hosted by one.
        get { return GuiLogic as CCombinedGui; }
    }

    public CCombinedGuiParams Params
    {
        get { return ParentLogic.Params; }
    }

    #region Categories
    //remember current category
    private int m_iCurCat = -1;

    //toggle group with all cats
    private ToggleGroup m_CatToggleGrp;

    //all toggles
    private Toggle[] m_CatToggles;

    //category enum
    private enum eSHOP_CATEGORY
    {
        /// <summary>
        /// The values GARAGE_CONTENT = 0 and HORSE_SHOP = 1 match the number after "btnCAT_" in the
        /// toggle names and the literal 0 and 1 compared against m_iCurCat throughout the file.
        /// </summary>
        NONE = -1,
        GARAGE_CONTENT,
        HORSE_SHOP,
        COUNT
    };
    #endregion

    /// <summary>
    /// Regenerated on every OnActivate and optionally re-sorted in InitHorsesRandom; indices into
    /// this list are what shop list entries, drag events and m_CreatedHorseTableId refer to.
    /// </summary>
    private List<CHorseRandomProperty> m_HorseList;
    /// <summary>
    /// Rebuilt each time the garage category is initialised; list entries use its indices, but the
    /// list UI has a header in front, so UI position = index + 1 (see ChangeSelectedHorse).
    /// </summary>
    private List<CGarageHorseData> m_GarageHorseList;

    #region selection_management && drag_drop
    //selection filter for selecting slots
    private CShopHorseSelectionFilter m_SelectionFilter = new CShopHorseSelectionFilter();

    //the created new horse to be set down
    private CEntityCharacter m_CreatedHorse = null;

    //ID of the created horse (random = NumEntries in list, EXISTING = Garagedata index)
    private int m_CreatedHorseTableId = -1;
    #endregion

    #region hud_arrow_slots
    //huds containing buyhorse slots of all stables
    private List<CBuildingHUDSlots> m_HudSlots = new List<CBuildingHUDSlots>();
    #endregion

    //all created Thumbnails of the horses (MUST BE DESTROYED)
    private List<Sprite> m_ThumbnailList = new List<Sprite>();

    //selected stable from huds for buy dialog chain registration of currently bought horse
    private CEntityStable m_DropOnStable = null;

    //current selected horse in stable
    private int m_SelectedHorseIdx = -1;
    /// <summary>
    /// Passed together with m_SelectedHorseIdx to every HUD slot so the slots know which horse and
    /// level a shortcut buy would use.
    /// </summary>
    private int m_SelectedHorseLevel = 1;

    //Pointer down position (moving test)
    private Vector3 m_vPointerDownPos = Vector3.zero;

    /// <summary>
    /// Counts OnUpdate calls after OnActivate: until it reaches 0, empty clicks do not close the
    /// GUI, and when it hits 0 the first horse is auto-selected. Only OnUpdate changes it, so once
    /// it is 0 the delay no longer applies.
    /// </summary>
    private int m_InitialDelay = 4;

    /// <summary>
    /// Set at the end of OnActivate so the OnUpdate countdown starts only after the list and HUD
    /// slots exist.
    /// </summary>
    private bool m_bInitialized;

    #region initialisation/deactivation
    /// <summary>
    /// Registering the parent logic lets the quicklink system close the whole combined GUI;
    /// OnDeinitGuiElements removes it again in reverse order before the base teardown.
    /// </summary>
    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        //add to quicklink closeable stack    
        AddToQuicklinkCloseable(ParentLogic);
    }

    protected override void OnDeinitGuiElements()
    {
        //remove from quicklink closable stack
        RemoveFromQuicklinkCloseable(ParentLogic);

        base.OnDeinitGuiElements();
    }

    /// <summary>
    /// The order matters: the horse list must be generated before OnCatChanged, because the shop
    /// category builds its entries from m_HorseList, and the HUD slots are created last so they
    /// exist before m_bInitialized enables the auto-selection.
    /// </summary>
    protected override void OnActivate()
    {
        base.OnActivate();

        //set gui mode
        CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.HORSE_SHOP);

        //register event handlers
        CSelectionManager.Instance.AddSelectionFilter(m_SelectionFilter);
        // Paired with the unsubscription in OnDeactivate; without it, a handler from an earlier
        // activation would keep closing the GUI.
        CSelectionManager.Instance.onEmptyClick += OnEmptyClick;

        //initialize category toggles
        InitCategoryToggles();

        InitGuiObjects();

        //generate random content
        m_HorseList = CStaticDataManager.Instance.GetHorseParamManager().GenerateRandomShop();

        // Both branches end in exactly one OnCatChanged call. With an active toggle it uses that
        // toggle's category; without one, OnCatChanged falls back to the current category or
        // HORSE_SHOP.
        bool bHandle = true;

        //if one category was active from saved logics -> trigger this category
        if (m_CatToggleGrp.AnyTogglesOn())
        {
            bHandle = false;
            OnCatChanged();
        }

        //default category: shop
        if (bHandle)
        {
            OnCatChanged();
        }

        //create hud slots above stables
        m_HudSlots = new List<CBuildingHUDSlots>();
        // The iteration covers every stationary entity with slots; OnAddHudSlotOnStables keeps
        // only stables.
        CEntityManager.Instance.ForEachEntityOfType<CEntityStationaryWithSlots>(OnAddHudSlotOnStables);

        ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_OPEN);

        m_bInitialized = true;
    }

    protected override void OnDeactivate()
    {
        //revert event handlers
        CSelectionManager.Instance.RemoveSelectionFilter(m_SelectionFilter);
        CSelectionManager.Instance.onEmptyClick -= OnEmptyClick;

        //remove created hud slots above stables
        CMainGUI.Instance.RemoveAllBuildingHUDSlots();
        // Nulled here, so ChangeSelectedHorse checks for null before updating the slots after
        // deactivation.
        m_HudSlots = null;

        //set gui mode standard
        CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.DEFAULT);

        base.OnDeactivate();
    }
    #endregion

    #region reaction & logic
    public void OnEmptyClick(CEntity _entity)
    {
        // Closes only when the GUI is fully open, the click hit no entity, and the initial delay
        // has run out, so a stray click while the window appears does not shut it.
        if (ParentLogic.AnimHelper.CurState == CCombinedAnimHelper.eANIM_STATE.STATE_OPEN && _entity == null && m_InitialDelay <= 0)
        {
            ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_CLOSING);
        }
    }

    //callback to create a huds slots above stables
    private void OnAddHudSlotOnStables(CEntity _entity)
    {
        // Only stables get a HUD slot for buying horses; other slot buildings reported by the
        // entity iteration are skipped.
        if ((_entity is CEntityStationaryWithSlots) && (_entity is CEntityStable))
        {
            CBuildingHUDSlotsParam param = new CBuildingHUDSlotsParam();
            param.m_SourceType = CRTypes.ESlotType.HORSE;
            param.m_SourceCharacter = null;
            param.m_DestinationBuilding = _entity as CEntityStationaryWithSlots;

            // A null result from AddBuildingHUDSlots is simply not tracked, so m_HudSlots holds
            // only slots that were actually created.
            CBuildingHUDSlots hud = CMainGUI.Instance.AddBuildingHUDSlots(param);

            if (hud != null)
            {
                m_HudSlots.Add(hud);
            }
        }
    }

    /// <summary>
    /// Handles the end of a drag. Only the horse created by this component matters; drops of other
    /// characters leave the shop state untouched apart from clearing the quicklink arrow.
    /// </summary>
    public void OnDropShopHorse(CEntityCharacter _char, CEntityStable _stable, bool bValidDrop)
    {
        //hud slots were used - remove arrow
        CQuickLinkHandler.Instance.ClearTarget();

        if (bValidDrop == false && m_CreatedHorse == _char)
        {
            //remove created horse entity
            CEntityManager.Instance.RemoveSpawnedEntity();
            // An invalid drop discards the temporary entity completely, and the GUI and HUD slots
            // return to the state they had before the drag began.
            CEntityManager.Instance.RemoveEntity(_char);

            //reset gui
            ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_OPEN);

            m_CreatedHorse = null;
            m_DropOnStable = null;

            //reset hud slots
            foreach (CBuildingHUDSlots hud in m_HudSlots)
            {
                // Re-sends the current selection so the slots show the buy shortcut again after
                // the drag replaced it with a destination character.
                hud.SetBuyHorseData(m_SelectedHorseIdx, m_SelectedHorseLevel);
            }
        }
        else if (bValidDrop && m_CreatedHorse == _char)
        {
            // The stable is kept for BuyChainResultCallback, which places the horse next to it
            // once naming and buying succeed.
            m_DropOnStable = _stable;

            //start renaming logic
            DoRenameStep();
        }
    }
    #endregion

    #region getter/setter/init
    //initialize the category toggles
    private void InitCategoryToggles()
    {
        // When no "Categories" group exists, the toggles stay unset and OnCatChanged returns
        // immediately, so no list is built.
        m_CatToggleGrp = this.FindElement<ToggleGroup>("Categories", true);
        if (m_CatToggleGrp != null)
        {
            m_CatToggles = m_CatToggleGrp.gameObject.GetComponentsInChildren<Toggle>();
            // The first child toggle becomes the default category.
            if (m_CatToggles[0] != null)
            {
                m_CatToggles[0].isOn = true;
            }

            foreach (var toggle in m_CatToggles)
            {
                // Each toggle gets its "new" badge refreshed once on activation; OnCatChanged
                // refreshes the selected one again after a switch.
                UpdateNewItemsFlagOnCategoryToggle(toggle);
            }
        }
    }

    //initialize gui 1
    private void InitGuiObjects()
    {
    }

    //init gui element/ haveto be called on new category - compareable to wizard steps
    private void InitCategory(int catId)
    {
        //remember category
        m_iCurCat = catId;

        //guilist clear
        ParentLogic.ListComponent.ClearList();

        //category switch
        switch (catId)
        {
            // Garage category: the pony highlight only applies to the shop list, so its quicklink
            // target and mark flag are dropped here.
            case 0:
                CQuickLinkHandler.Instance.ClearTarget();
                Params.ClearMarkPony();
                InitGarageContent();
                break;
            // Shop category: entries come from m_HorseList, which OnActivate generated before the
            // first OnCatChanged.
            case 1:
                InitHorsesRandom();
                break;
        }
    }

    private void InitHorsesRandom()
    {
        string key = "Horse";
        // Reading the new unlocks and clearing them marks all new shop horses as seen once the
        // category is opened.
        var newItems = CSingleton<CShopDataCache>.GetInstance().GetNewUnlocksOfCategory(key);

        CSingleton<CShopDataCache>.GetInstance().ClearNewUnlocksOfCategory(key);

        //sort the horses by RC and VC, but only if the player is not new
        if (CPlayerManager.Instance.Level != 1)
        {
            // Players at level 1 see the generated order; everyone else gets the SortHorses order
            // (RC descending, then VC descending, then id).
            m_HorseList.Sort(SortHorses);
        }

        CCombinedHorseListEntry firstEntry = null;

        for (int j = 0; j < m_HorseList.Count; j++)
        {
            CHorseRandomProperty curHorse = m_HorseList[j];
            CHorseEntryParam param = new CHorseEntryParam();
            // j is the entry's index into m_HorseList; the click and drag handlers parse the
            // integer after '_' in the event identifier and index m_HorseList with it, so entries
            // must be added in list order.
            param.InitForHorseShop(curHorse, null, j);

            CCombinedHorseListEntry entry = ParentLogic.ListComponent.AddListElement<CCombinedHorseListEntry>(param) as CCombinedHorseListEntry;

            //first entry would be currently selected entry
            if (firstEntry == null)
            {
                // By default the list scrolls to the first entry; a marked pony below can replace
                // it.
                firstEntry = entry;
            }

            //check to select desired mount
            if (Params.MarkPony)
            {
                // When the pony mark is set, the first Shetland or Dartmoor pony becomes the
                // scroll target and quicklink target. ClearMarkPony turns the check off for the
                // rest of the loop, so later ponies don't override it.
                CRTypes.EHorseType horseType = (CRTypes.EHorseType)curHorse.m_CharDesc.m_eHorseType;

                if (horseType == CRTypes.EHorseType.SHETLAND_PONY || horseType == CRTypes.EHorseType.DARTMOOR_PONY)
                {
                    firstEntry = entry;

                    //select pony as current selected entry
                    CQuickLinkHandler.Instance.InitTarget(firstEntry.MainButton);
                    Params.ClearMarkPony();
                }
            }
        }

        ParentLogic.ListComponent.LayoutList();
        // For an empty list firstEntry stays null and is passed to ScrollTo unchanged.
        ParentLogic.ListComponent.ScrollTo(firstEntry);
    }

    //category garagecontent
    private void InitGarageContent()
    {
        //get entities from garage
        List<HarborMaster.CGarageEntity> gaEntities = HarborMaster.CGarageManager.Instance.GetEntitiesByType(EGarageEntryType.HORSE);

        //generate semiinfo of entities
        m_GarageHorseList = new List<CGarageHorseData>(gaEntities.Count);

        for (int i = 0; i < gaEntities.Count; i++)
        {
            HarborMaster.CGarageEntity gaEntity = gaEntities[i];

            CGarageHorseData data = new CGarageHorseData();

            data.GarageEntity = gaEntity;
            // Each garage entity is expected to carry a horse description and serialized character
            // data; the casts rely on that.
            data.Desc = (CEntityDescriptionHorse)gaEntity.Description;
            data.SerialData = (CSerializedCharacter)gaEntity.SerializedData;

            data.Properties.Deserialize(data.SerialData);
            data.Outfit.Deserialize(data.SerialData, -1);

            // Name and age come from the serialized user data; a missing name falls back to the
            // localized description name, and a missing age to 1.
            data.Name = data.SerialData.m_UserData.GetUserData("na", CDralaviaLocaManager.GetInstance().Get(data.Desc.m_LocaId));
            data.Age = data.SerialData.m_UserData.GetUserDataInt("ag", 1);

            m_GarageHorseList.Add(data);
        }

        //Header first
        CCombinedGiftHeaderParam param = new CCombinedGiftHeaderParam(8022);
        // The header is the list's first element, which is why ChangeSelectedHorse adds 1 to the
        // index in the garage category.
        ParentLogic.ListComponent.AddListElement<CCombinedGiftHeaderListEntry>(param);

        CCombinedHorseListEntry firstEntry = null;

        //garagedata
        for (int j = 0; j < m_GarageHorseList.Count; j++)
        {
            CGarageHorseData curHorse = m_GarageHorseList[j];
            CHorseEntryParam entryParam = new CHorseEntryParam();
            // j indexes m_GarageHorseList, the same index CreateHorse, OnCharacterCreated and
            // BuyChainResultCallback later use for this horse.
            entryParam.InitForHorseShop(null, curHorse, j);

            CCombinedHorseListEntry entry = ParentLogic.ListComponent.AddListElement<CCombinedHorseListEntry>(entryParam) as CCombinedHorseListEntry;

            //first entry would be currently selected entry
            if (firstEntry == null)
            {
                firstEntry = entry;
            }
        }

        //finally setup layout
        ParentLogic.ListComponent.LayoutList();
        ParentLogic.ListComponent.ScrollTo(firstEntry);
    }
    #endregion

    #region helper
    public override void OnUpdate()
    {
        base.OnUpdate();

        // With the initial value 4, the updates after activation decrement it to 3, 2, 1 and then
        // 0. On that fourth update the first horse is selected, but only if the list contains a
        // horse entry.
        if (m_InitialDelay > 0 && m_bInitialized)
        {
            m_InitialDelay--;
            if (m_InitialDelay == 0 && ParentLogic.ListComponent.GetFirstElement<CCombinedHorseListEntry>() != null)
            {
                ChangeSelectedHorse(0);
            }
        }
    }

    public void UpdateNewItemsFlagOnCategoryToggle(Toggle _toggle)
    {
        if (_toggle.name.StartsWith("btnCAT_"))
        {
            // Example: a toggle named "btnCAT_0" splits into "btnCAT" and "0", giving category 0
            // (garage).
            int catId = Convert.ToInt32(_toggle.name.Split('_')[1]);
            if (catId == 0)
            {
                // The garage badge is shown exactly when the garage holds at least one horse;
                // every other category's badge is always hidden here.
                bool garageContainsItems = HarborMaster.CGarageManager.Instance.GetEntitiesByType(EGarageEntryType.HORSE).Count > 0;
                RectTransform rectTransform = CUnityUtils.FindScript<RectTransform>(_toggle.gameObject, "Icon_NEW");
                if (rectTransform != null)
                {
                    rectTransform.gameObject.SetActive(garageContainsItems);
                }
            }
            else
            {
                RectTransform rectTransform = CUnityUtils.FindScript<RectTransform>(_toggle.gameObject, "Icon_NEW");
                if (rectTransform != null)
                {
                    rectTransform.gameObject.SetActive(false);
                }
            }
        }
    }

    //select another horse
    private void ChangeSelectedHorse(int _idx)
    {
        // The selection is reset first, so an index with no matching element leaves nothing
        // selected and m_SelectedHorseIdx at -1.
        m_SelectedHorseIdx = -1;
        ParentLogic.ListComponent.ClearSelection();

        // Example: in the garage category, index 2 maps to list element 3 because the header
        // occupies position 0; in the shop, index 2 is element 2.
        int idx = _idx;
        //+1 for header
        if (m_iCurCat == 0)
            idx++;

        CCombinedHorseListEntry element = ParentLogic.ListComponent.GetListElement<CCombinedHorseListEntry>(idx);
        if (element != null)
        {
            m_SelectedHorseIdx = _idx;
            // The level is read from the list entry itself and sent with the index to the HUD
            // slots, so a slot shortcut buys the same horse that is highlighted.
            m_SelectedHorseLevel = element.GetHorseLevel();

            if (m_HudSlots != null)
            {
                foreach (CBuildingHUDSlots hud in m_HudSlots)
                {
                    hud.SetBuyHorseData(m_SelectedHorseIdx, m_SelectedHorseLevel);
                }
            }

            ParentLogic.ListComponent.SetSelected(element);
        }
    }

    public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);
        if (_EventIdentifier.StartsWith(CCombinedHorseListEntry.HorsePrefix))
        {
            // A horse release counts as a click only if the pointer moved at most 10 units since
            // PointerDown; larger movement is treated as scrolling or dragging and ignored.
            if ((Input.mousePosition - m_vPointerDownPos).magnitude > 10.0f)
            {
                return;
            }
        }
        HandleButtonInput(_Button, _EventIdentifier);
    }

    public override void OnUGuiEvent(EventTriggerType _EventType, Selectable _Button)
    {
        base.OnUGuiEvent(_EventType, _Button);
        switch (_EventType)
        {
            case EventTriggerType.PointerDown:
                if (_Button.name.StartsWith(CCombinedHorseListEntry.HorsePrefix) && ParentLogic.AnimHelper.CurState == CCombinedAnimHelper.eANIM_STATE.STATE_OPEN)
                {
                    // The press position is recorded only while the GUI is open, so presses in
                    // other states leave the previous position in place.
                    m_vPointerDownPos = Input.mousePosition;
                }
                break;
            default:
                break;
        }
    }

    public override void OnUGuiButtonEvent(EventTriggerType _EventType, Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonEvent(_EventType, _Button, _EventIdentifier);
        switch (_EventType)
        {
            case EventTriggerType.BeginDrag:
                // dragged a mount
                if (_EventIdentifier.StartsWith(CCombinedHorseListEntry.HorsePrefix) && ParentLogic.AnimHelper.CurState == CCombinedAnimHelper.eANIM_STATE.STATE_OPEN)
                {
                    //create new horse
                    int idx = Convert.ToInt32(_EventIdentifier.Split('_')[1]);
                    // Dragging a horse starts the buy flow: TestBuyHorse checks affordability or
                    // shows a dialog, and only then is a temporary entity created, finishing in
                    // OnCharacterCreated.
                    if (TestBuyHorse(idx))
                    {
                        CreateHorse(idx, OnCharacterCreated);
                    }
                }
                break;
            default:
                break;
        }
    }

    private void HandleButtonInput(Selectable _Button, string _EventIdentifier)
    {
        //handle category selections
        if ((_Button as Toggle) != null && _EventIdentifier.StartsWith("btnCAT"))
        {
            // Any release on a category toggle re-evaluates the active toggle; OnCatChanged
            // ignores it when the category did not change.
            OnCatChanged();
        }
        // clicked on mount
        if (_EventIdentifier.StartsWith(CCombinedHorseListEntry.HorsePrefix) && ParentLogic.AnimHelper.CurState == CCombinedAnimHelper.eANIM_STATE.STATE_OPEN)
        {
            // Same identifier format as for dragging: the number after '_' is the index into the
            // current category's list.
            int idx = Convert.ToInt32(_EventIdentifier.Split('_')[1]);

            ChangeSelectedHorse(idx);
        }
    }

    //one category was changed and gui elements will be updated
    public void OnCatChanged()
    {
        if (m_CatToggleGrp == null)
            return;

        // Takes the first active toggle of the group; only that toggle decides the category.
        var selected = m_CatToggleGrp.ActiveToggles().GetEnumerator();
        selected.MoveNext();

        Toggle selectedToggle = selected.Current;

        // Resolution order: keep the current category, use HORSE_SHOP if none is set yet, and let
        // a "btnCAT_n" toggle override both.
        int catId = m_iCurCat;
        if (catId < 0)
        {
            catId = (int)eSHOP_CATEGORY.HORSE_SHOP;
        }

        if (selectedToggle != null && selectedToggle.name.StartsWith("btnCAT_"))
        {
            catId = Convert.ToInt32(selectedToggle.name.Split('_')[1]);
        }

        // Rebuilding is skipped when the category is unchanged, which keeps the list and selection
        // as they are.
        if (m_iCurCat == catId)
            return;

        // Reopening first ensures the list is shown fully open, even when the switch happens while
        // the GUI was half open.
        ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_OPEN);

        InitCategory(catId);

        if (selectedToggle != null)
        {
            UpdateNewItemsFlagOnCategoryToggle(selectedToggle);
        }
    }

    /// <summary>
    /// Comparison for List.Sort: a higher RC cost comes first, then a higher VC cost, then a lower
    /// description id. Example: a has RC 0 and b has RC 50, so the result is 50 - 0 = 50 &gt; 0 and
    /// b sorts before a.
    /// </summary>
    private static int SortHorses(CHorseRandomProperty a, CHorseRandomProperty b)
    {
        int aRC = a.m_CostTable.GetRowValueByTypeOrNull(CRTypes.EResourceType.RC);
        int bRC = b.m_CostTable.GetRowValueByTypeOrNull(CRTypes.EResourceType.RC);

        int aVC = a.m_CostTable.GetRowValueByTypeOrNull(CRTypes.EResourceType.VC);
        int bVC = b.m_CostTable.GetRowValueByTypeOrNull(CRTypes.EResourceType.VC);

        if (aRC != bRC)
        {
            return bRC - aRC;
        }

        if (aVC != bVC)
        {
            return bVC - aVC;
        }

        return a.m_CharDesc.m_Id - b.m_CharDesc.m_Id;
    }

    /// <summary>
    /// Creates the temporary horse from the current category's list. For garage horses, saved
    /// properties and outfit are applied at once; shop horses get theirs in OnCharacterCreated or
    /// TryBuyHudSlotArrow. For any other category it returns null. The index is stored either way.
    /// </summary>
    private CEntityHorse CreateHorse(int _id, Action<CEntityCharacterCore> _OnCharacterCreated)
    {
        CEntityHorse entityHorse = null;

        if (m_iCurCat == (int)eSHOP_CATEGORY.HORSE_SHOP)
        {
            entityHorse = CEntityFactory.Instance.CreateCharacterTemporary(m_HorseList[_id].m_CharDesc, _OnCharacterCreated) as CEntityHorse;
        }
        else if (m_iCurCat == (int)eSHOP_CATEGORY.GARAGE_CONTENT)
        {
            CGarageHorseData data = m_GarageHorseList[_id];
            entityHorse = CEntityFactory.Instance.CreateCharacterTemporary(data.Desc, _OnCharacterCreated) as CEntityHorse;
            entityHorse.InitProperties(data.Properties);
            entityHorse.SetOutfit(data.Outfit);
        }

        //save created ID
        m_CreatedHorseTableId = _id;

        return entityHorse;
    }

    //register logics & GUI to buy a horse
    private bool TestBuyHorse(int _id)
    {
        //save created ID
        m_CreatedHorseTableId = _id;

        CDralaviaDebug.LogError("TEST_BUY_HORSE: " + _id);

        //test if category is garage - simply return true
        if (m_iCurCat == (int)eSHOP_CATEGORY.GARAGE_CONTENT)
        {
            return true;
        }
        else if (m_iCurCat == (int)eSHOP_CATEGORY.HORSE_SHOP)
        {
            //test if horse can be built
            CanConstructResultInfo cInfo = m_HorseList[_id].m_CharDesc.m_ConstructionDesc.CanConstruct(false, m_HorseList[_id].m_CostTable);
            // NotEnoughResources also passes, so a horse the player cannot afford still goes on to
            // placement; any other result shows the cannot-construct dialog and returns false.
            if (cInfo.result == CanConstructResult.Ok || cInfo.result == CanConstructResult.NotEnoughResources)
            {
                return true;
            }

            CDialogHelper.ShowCannotConstructDialog(cInfo);
        }

        return false;
    }

    #region horse drag & drop on stables
    //callback on new created character
    public void OnCharacterCreated(CEntityCharacterCore _char)
    {
        // Runs when the temporary horse exists. It half-closes the GUI, selects the horse, limits
        // selection to it through the filter, starts dragging it, and clears any earlier drop
        // target.
        if (_char != null && _char is CEntityCharacter)
        {
            //half close gui (disable BG)
            ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_HALF_OPEN);

            // Clears the camera's scroll prevention so the drag can move the view while the horse
            // is carried to a stable.
            CHorseFarmCamera.ClearScrollPrevented();

            //select this character as horse to be dropped on a stable (ready to place)
            CSelectionManager.Instance.SelectEntity(_char, true);

            //filter for buy only character
            m_SelectionFilter.m_objFilter = _char;

            //start drag from selection
            CSelectionManager.Instance.BeginDrag(true);

            m_DropOnStable = null;

            //save current (copy) character to place
            m_CreatedHorse = _char as CEntityCharacter;

            //try to initialize from RandomList or Serialized entry
            if (m_iCurCat == 1)
            {
                // Shop horses start at level 1 with the generated properties; garage horses are
                // restored from their saved serialized data.
                m_CreatedHorse.SetLevel(1, false);
                (m_CreatedHorse as CEntityHorse).InitProperties(m_HorseList[m_CreatedHorseTableId].m_Property);
            }
            else if (m_iCurCat == 0)
            {
                CGarageHorseData data = m_GarageHorseList[m_CreatedHorseTableId];
                m_CreatedHorse.OnDeSerialize(data.SerialData);
            }

            //show quicklink arrow
            ChangeSelectedHorse(m_CreatedHorseTableId);

            //show destination hud for slot
            foreach (CBuildingHUDSlots hud in m_HudSlots)
            {
                // Points every stable's HUD slot at the dragged horse so it shows as a drop
                // destination; BuyChainResultCallback and DoRenameStep set this back to null.
                hud.ChangeDestinationChar(_char);
            }

            //show arrow to stables
            CQuickLinkHandler.Instance.InitTargets(typeof(CEntityStable), true);
        }
    }

    /// <summary>
    /// Shortcut from a stable's HUD slot: creates the chosen horse without a drag and drops it
    /// directly on the given stable. With no stable it returns after TestBuyHorse, which has
    /// already stored the index.
    /// </summary>
    public void TryBuyHudSlotArrow(int _horseIdx, CEntityStable _stable)
    {
        if (TestBuyHorse(_horseIdx))
        {
            //create the type of character to be dragged & dropped
            if (_stable == null)
            {
                return;
            }

            CDralaviaDebug.LogError("TRY TO CREATE_HORSE BUY HUD_SLOT_ARROW: " + _horseIdx);
            //create horse entity
            CEntityHorse entityHorse = CreateHorse(_horseIdx, null);
            if (entityHorse != null)
            {
                //half close gui (disable BG)
                ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_HALF_OPEN);

                // CreateHorse only returns an entity for categories 0 and 1, so this repeats that
                // condition before the same initialisation OnCharacterCreated performs.
                if ((m_iCurCat == 0) || (m_iCurCat == 1))
                {
                    //save created ID
                    m_CreatedHorseTableId = _horseIdx;

                    //refresh base options
                    m_DropOnStable = null;
                    m_CreatedHorse = entityHorse;

                    //try to initialize from RandomList or Serialized entry
                    if (m_iCurCat == 1)
                    {
                        m_CreatedHorse.SetLevel(1, false);
                        (m_CreatedHorse as CEntityHorse).InitProperties(m_HorseList[m_CreatedHorseTableId].m_Property);
                    }
                    else if (m_iCurCat == 0)
                    {
                        CGarageHorseData data = m_GarageHorseList[m_CreatedHorseTableId];
                        m_CreatedHorse.OnDeSerialize(data.SerialData);
                    }

                    //drop on stable
                    m_CreatedHorse.ProcessDropOn(_stable, false);
                }
            }
        }
    }
    //END SHORTCUT HUD_SLOT_ARROW

    private void BuyChainResultCallback(CDialogResult result)
    {
        // A null result or one without m_bOk takes the else branch, which discards the horse.
        if (result != null && result.m_bOk)
        {
            CDralaviaDebug.Log("HORSE CONSTRUCT SUCCESS");

            //create the horse on the garage root
            CEntityFactory.Instance.SpawnTemporaryCharacter(m_CreatedHorse);

            //init more left or right of stable
            (m_CreatedHorse as CEntityHorse).ProcessStableDrop(m_DropOnStable);

            //kpi creation
            HarborMaster.KPI.CKPI kpi = new HarborMaster.KPI.CEntityKPI(HarborMaster.KPI.EKPIType.SHIP_CONSTRUCTED, m_CreatedHorse.uid, m_CreatedHorse.EntityId);
            // The KPI is recorded for every successful placement, whether the horse came from the
            // shop or the garage.
            CKPIManager.Instance.AddKPI(kpi);

            // Only shop horses consume the construction cost, taken from the cost table of the buy
            // dialog's params rather than from m_HorseList.
            if (m_iCurCat == 1)
            {
                //takes resources & exp
                m_CreatedHorse.DescriptionContainer.CharacterDescription.m_ConstructionDesc.ConsumeResources(new HarborMaster.KPI.CResourceKPI(HarborMaster.KPI.EKPIReason.REASON_SHIP_CONSTRUCTION, m_CreatedHorse.uid, m_CreatedHorse.EntityId), (result.m_DialogParams as CBuyDialogParams).m_CostTable);

                //generate claim icons
                CResourceTable OutTable = (result.m_DialogParams as CBuyDialogParams).m_OutTable;
                // Each item of the purchase's output table is credited to the player and shown as
                // a claim icon at the horse's claim position, or at the world origin when the
                // horse has no visual.
                if (OutTable != null)
                {
                    List<CResourceItemData> ResourceItems = OutTable.GenerateResourceItems();
                    for (int i = 0; i < ResourceItems.Count; i++)
                    {
                        CResourceItemData rItem = ResourceItems[i];

                        CPlayerManager.Instance.AdjustResourceAmount(rItem.type, rItem.amount, false,
                            new HarborMaster.KPI.CResourceKPI(HarborMaster.KPI.EKPIReason.REASON_SHIP_CONSTRUCTION, m_CreatedHorse.uid, m_CreatedHorse.EntityId));

                        Vector3 vClaimPosition = Vector3.zero;
                        if (m_CreatedHorse.Visual != null)
                        {
                            vClaimPosition = m_CreatedHorse.Visual.GetClaimPosition();
                        }
                        else
                        {
                            CDralaviaDebug.LogError("Horse Visual is null !!!!!!!!!!!!!!!!!!!!");
                        }

                        CClaimIcon2 claimIcon = CMainGUI.Instance.CreateClaimIcon(rItem, vClaimPosition, m_CreatedHorse);
                        claimIcon.SetIconClaimTime(1.0f);
                    }
                }
            }
            else if (m_iCurCat == 0)
            {
                // A garage horse costs nothing; its garage entry is removed with a KPI that links
                // the new entity uid to the garage entry uid.
                CGarageHorseData data = m_GarageHorseList[m_CreatedHorseTableId];

                //remove entity from garage
                HarborMaster.KPI.CGarageEntityKPI kpiGarage = new HarborMaster.KPI.CGarageEntityKPI(HarborMaster.KPI.EKPIType.GARAGE_ENTRY_CLAIMED, HarborMaster.KPI.EKPIReason.REASON_SHIP_CONSTRUCTION, m_CreatedHorse.EntityId);
                kpiGarage.entityUID = m_CreatedHorse.uid;
                kpiGarage.garageEntryUID = data.GarageEntity.uid;
                HarborMaster.CGarageManager.Instance.RemoveEntity(data.GarageEntity, kpiGarage);
            }

            //remove stable arrow
            foreach (CBuildingHUDSlots hud in m_HudSlots)
            {
                hud.ChangeDestinationChar(null);
            }

            //reset gui
            ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_CLOSING);

            // Clearing the reference makes a later OnDropShopHorse for this character no longer
            // match m_CreatedHorse.
            m_CreatedHorse = null;
        }
        else
        {
            CDralaviaDebug.Log("HORSE CONSTRUCT FAILED OR ABBORT");

            //remove horse char & visual
            CEntityManager.Instance.RemoveSpawnedEntity();
            // The failure path removes the temporary entity the same way an invalid drop does,
            // then uses the reference once more to reset the premium buy option before clearing
            // it.
            CEntityManager.Instance.RemoveEntity(m_CreatedHorse);

            //reset gui
            ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_OPEN);

            m_CreatedHorse.DescriptionContainer.CharacterDescription.m_ConstructionDesc.ResetPremiumBuyOption();

            m_CreatedHorse = null;
            m_DropOnStable = null;

            //reset hud slots
            foreach (CBuildingHUDSlots hud in m_HudSlots)
            {
                hud.ChangeDestinationChar(null);
                // Re-shows the HUD slot screens that DoRenameStep hid, so the slots are usable
                // again after a cancelled purchase.
                hud.GuiScreens[0].gameObject.SetActive(true);
            }
        }
    }
    #endregion

    #region logic_chains
    //init naming logic for horse (ShowBuyStable is callback)
    public void DoRenameStep()
    {
        // ensure that ClearTargets isnt cleared maybe to late but thats ok as second try
        CQuickLinkHandler.Instance.ClearTarget();

        // During naming the HUD slots lose their destination and their first screen is hidden; the
        // failure branch of BuyChainResultCallback shows them again.
        foreach (CBuildingHUDSlots hud in m_HudSlots)
        {
            hud.ChangeDestinationChar(null);
            hud.GuiScreens[0].gameObject.SetActive(false);
        }
        {
            //define a renamehorse logic for new buying horses
            CNameHorseParams nameHorseParams = new CNameHorseParams();

            // Hides this GUI's main screen while naming; FinishedNameInput shows it again.
            ParentLogic.GuiScreens[0].gameObject.SetActive(false);

            //add additional params needed to start to chain directly
            nameHorseParams.performBuyAfterNaming = (m_iCurCat == 0) ? false : true;
            // The naming logic gets the horse and this component, so the result can come back
            // here.
            nameHorseParams.objHorse = m_CreatedHorse as CEntityHorse;

            //define callback to invoke gui for buy dialog
            nameHorseParams.parentHorseShop = this;

            //needed contructiondescription
            if (m_iCurCat == (int)eSHOP_CATEGORY.HORSE_SHOP)
            {
                // Only shop horses pass a construction description and cost table, because only
                // they are paid for; garage horses skip the buy step after naming.
                nameHorseParams.constDesc = m_HorseList[m_CreatedHorseTableId].m_CharDesc.m_ConstructionDesc;
                nameHorseParams.horseCostTable = m_HorseList[m_CreatedHorseTableId].m_CostTable;
            }

            // The naming logic starts here; the buy chain continues only when it reports back.
            CLogicManager.Instance.AddLogic<CNameHorse>(nameHorseParams);
        }
    }

    /// <summary>
    /// Reverses the screen hiding from DoRenameStep, re-enables scrolling, and hands the result to
    /// BuyChainResultCallback, which decides whether the horse is kept.
    /// </summary>
    public void FinishedNameInput(CDialogResult result)
    {
        ParentLogic.GuiScreens[0].gameObject.SetActive(true);
        CInputManager.Instance.EnableScrolling = true;

        BuyChainResultCallback(result);
    }
    #endregion

    public void NotifyAnimStateChange(CCombinedAnimHelper.eANIM_STATE _newState)
    {
        switch (_newState)
        {
            case CCombinedAnimHelper.eANIM_STATE.STATE_CLOSED:

                break;
            case CCombinedAnimHelper.eANIM_STATE.STATE_CLOSING:
                // Closing removes any quicklink arrow, so it does not outlive the GUI.
                CQuickLinkHandler.Instance.ClearTarget();
                break;
            case CCombinedAnimHelper.eANIM_STATE.STATE_OPEN:
                // Returning to open restores the horse-shop GUI mode and clears the filter object
                // that OnCharacterCreated set to the dragged horse.
                CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.HORSE_SHOP);

                m_SelectionFilter.m_objFilter = null;

                break;
            case CCombinedAnimHelper.eANIM_STATE.STATE_HALF_OPEN:

                break;
            case CCombinedAnimHelper.eANIM_STATE.STATE_STREET_OPEN:

                break;
        }
    }
    #endregion
}
