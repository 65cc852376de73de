/*
 * Runs the hiring panel of the combined GUI. It lists the characters of one shop category, or the
 * personal entries stored in the garage, and lets the player drag an entry into the world as a
 * temporary character, then settles the purchase when that character is dropped. Activation
 * switches the GUI mode, registers a selection filter and an empty-click handler, builds the
 * category list and adds HUD slots to personal buildings; deactivation undoes each of these and
 * discards any unfinished character. A purchase runs through TestBuyPersonal on pointer down,
 * CreatePersonal on drag start, the factory callback OnCharacterCreated, OnDropPersonal and
 * BuyChainResultCallback, which share m_CreatedPersonal and m_CreatedPersonalTableId.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;

public class CCombinedGuiPersonalShopComponent : CGuiLogicComponent
{
    /// <summary>
    /// Category ids double as toggle name suffixes ("btnCAT_&lt;id&gt;") and shop category string
    /// suffixes, so the numeric values matter; NONE marks no category built yet, and COUNT is the
    /// exclusive upper bound checked in InitCategory.
    /// </summary>
    public enum eSHOP_CATEGORY
    {
        NONE = -1,
        GARAGE_CONTENT,
        MANGER,
        CARETAKER_HUMAN,
        CARETAKER_HORSE,
        GARDENER,
        CLEANER,

        COUNT
    }

    public static string CategoriesPrefix = "SpecialStaff";
    /// <summary>
    /// Uses an "as" cast, so this is null when the owning logic is not a CCombinedGui; Params and
    /// every list and animation call in this class go through it.
    /// </summary>
    public CCombinedGui ParentLogic { get { return GuiLogic as CCombinedGui; } }
    public CCombinedGuiParams Params { get { return ParentLogic.Params; } }

    /// <summary>
    /// Builds the shop category key by appending the enum's integer value to the prefix, e.g.
    /// GARDENER (4) gives "SpecialStaff4"; InitCategory compares each item's m_ShopCategory against
    /// this key.
    /// </summary>
    public static string GetCategoryStringId(eSHOP_CATEGORY _cat)
    {
        return CategoriesPrefix + ((int)_cat).ToString();
    }

    /// <summary>
    /// Set up by ChangeSelectedPersonal for the selected row and displayed only after a successful
    /// purchase in BuyChainResultCallback; it stays null when the localized text or the type name
    /// is empty.
    /// </summary>
    private CMessageHUDObject m_HireMessage;

    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        m_txtInfo = FindTransform("Info", true).gameObject;

        // Paired with RemoveFromQuicklinkCloseable in OnDeactivateGuiElements, so the parent
        // registration lasts exactly as long as the GUI elements exist.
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

        // The mode change, selection filter and empty-click handler set up here are all reversed
        // in OnDeactivate.
        CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.PERSONAL_SHOP);
        CSelectionManager.Instance.AddSelectionFilter(m_SelectionFilter);
        CSelectionManager.Instance.onEmptyClick += OnEmptyClick;

        // UI INIT
        InitCategoryToggles();
        // InitCategoryToggles has just switched on the first toggle, so OnCatChanged normally
        // builds that toggle's category.
        InitGuiObjects();

        var bInitCat = true;
        // m_iCurCat is not reset on deactivation, so when the panel reopens on the same category,
        // OnCatChanged returns early and the previous list stays in place.
        if (m_CatToggleGrp.AnyTogglesOn())
        {
            bInitCat = false;
            OnCatChanged();
        }
        
        if (bInitCat) 
            OnCatChanged();

        // Fills m_HudSlots; OnCharacterCreated and BuyChainResultCallback later retarget these
        // slots to the dragged character.
        CEntityManager.Instance.ForEachEntityOfType<CEntityStationaryWithSlots>(OnAddHudSlotOnPersonalBuilding);

        ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_OPEN);

		CMainGUI.Instance.PremiumPackagesBar.RemoveAllButtons(EPremiumPackagesBarButtonCategory.ICONIZED_NEWS, "Werb_03");
    }

    protected override void OnDeactivate()
    {
        CSelectionManager.Instance.RemoveSelectionFilter(m_SelectionFilter);
        CSelectionManager.Instance.onEmptyClick -= OnEmptyClick;

        if (m_CreatedPersonal != null)
        {
            // A temporary character that is still being dragged or awaiting the buy dialog is
            // discarded, so it does not outlive the panel.
            CEntityManager.Instance.RemoveSpawnedEntity();
            CEntityManager.Instance.RemoveEntity(m_CreatedPersonal);
            m_CreatedPersonal = null;
        }

        CMainGUI.Instance.RemoveAllBuildingHUDSlots();
        // m_HudSlots is emptied here. OnActivate adds slots into it again on the next activation.
        m_HudSlots.Clear();

        CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.DEFAULT);
        base.OnDeactivate();
    }

    public void OnEmptyClick(CEntity _entity)
    {
        // Only a click on empty ground (no entity) while the panel is fully open starts closing
        // it; clicks while half open during a drag are ignored.
        if (ParentLogic.AnimHelper.CurState == CCombinedAnimHelper.eANIM_STATE.STATE_OPEN)
        {
            if (_entity == null)
            {
                ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_CLOSING);
            }
        }
    }

    private void OnAddHudSlotOnPersonalBuilding(CEntity _entity)
    {
        // The iteration covers every CEntityStationaryWithSlots, but only personal buildings
        // receive slots.
        if (!(_entity is CEntityStationaryWithSlots) || !(_entity is CEntityPersonalBuilding))
            return;

        CBuildingHUDSlotsParam buildingHUDParam = new CBuildingHUDSlotsParam();
        // Staff slots without a source character; the destination character is filled in later
        // through ChangeDestinationChar once a drag begins.
        buildingHUDParam.m_SourceType = CRTypes.ESlotType.STAFF;
        buildingHUDParam.m_SourceCharacter = null;
        buildingHUDParam.m_DestinationBuilding = _entity as CEntityStationaryWithSlots;

        var buildingHUD = CMainGUI.Instance.AddBuildingHUDSlots(buildingHUDParam);
        // Only slots actually created are tracked, so later loops over m_HudSlots never see null.
        if (buildingHUD != null)
        {
            m_HudSlots.Add(buildingHUD);
        }
    }

    /// <summary>
    /// Its m_objFilter holds the character being dragged, from OnCharacterCreated until the panel
    /// returns to STATE_OPEN.
    /// </summary>
    private CShopPersonalSelectionFilter m_SelectionFilter = new CShopPersonalSelectionFilter();
    private List<CBuildingHUDSlots> m_HudSlots = new List<CBuildingHUDSlots>();

    /// <summary>
    /// Current category as an int; -1 until the first category is built, and compared against the
    /// toggle id in OnCatChanged to skip rebuilding an unchanged list.
    /// </summary>
    private int m_iCurCat = (int)eSHOP_CATEGORY.NONE;
    private ToggleGroup m_CatToggleGrp = null;
    private Toggle[] m_CatToggles = null;

    private List<HarborMaster.CGarageEntity> m_GaragePersonalList = new List<HarborMaster.CGarageEntity>();
    private CEntityPersonal m_CreatedPersonal = null;
    /// <summary>
    /// List row of the entry being bought; TestBuyPersonal and CreatePersonal set it, and
    /// OnDropPersonal and BuyChainResultCallback read it, so it must not change between drag start
    /// and the end of the buy dialog.
    /// </summary>
    private int m_CreatedPersonalTableId = -1;
    private CEntityPersonalBuilding m_DropOnPersonalBld = null;

    /// <summary>
    /// Row chosen last; handed to the HUD slots when a drop fails.
    /// </summary>
    private int m_SelectedPersonalIdx = -1;
    
    /// <summary>
    /// Screen position recorded on pointer down over a personal entry, used on release to tell a
    /// click from a drag.
    /// </summary>
    private Vector3 m_vPointerDownPos = Vector3.zero;

    private GameObject m_txtInfo = null;

    int m_InitialDelay = 4;


    private void InitCategoryToggles()
    {
        m_CatToggleGrp = FindElement<ToggleGroup>("Categories", true);
        if (m_CatToggleGrp != null)
        {
            // GetComponentsInChildren returns toggles in hierarchy order, so index 0 is the first
            // toggle under "Categories".
            m_CatToggles = m_CatToggleGrp.gameObject.GetComponentsInChildren<Toggle>();
            if (m_CatToggles[0] != null)
            {
                m_CatToggles[0].isOn = true;
            }

            foreach (var toggle in m_CatToggles)
            {
                // Refreshes the NEW marker on every toggle each time the panel activates.
                UpdateNewItemsFlagOnCategoryToggle(toggle);
            }
        }
    }

    private void InitGuiObjects()
    {
    }

    private void InitCategory(int catId)
    {
        // Rejects NONE and anything from COUNT up, e.g. -1 or 6, leaving the current list and
        // m_iCurCat untouched.
        if (catId < 0 || catId >= (int)eSHOP_CATEGORY.COUNT)
            return;

        m_iCurCat = catId;
        // The list is cleared before either branch fills it, so list element indices match the idx
        // values given to the entries below.
        ParentLogic.ListComponent.ClearList();

        if (catId == (int)eSHOP_CATEGORY.GARAGE_CONTENT)
        {
            InitGarageContent();
            CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.PERSONAL_SHOP);
            // The info text is hidden for garage content and shown for shop categories.
            m_txtInfo.SetActive(false);
            return;
        }

        CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.PERSONAL_SHOP);
        m_txtInfo.SetActive(true);
        string catString = GetCategoryStringId((eSHOP_CATEGORY)catId);
        List<IShopItemDescription> items = CSingleton<CShopDataCache>.GetInstance().GetAllEntitiesInCategoryOrNull(catString);

        if (items == null)
            items = new List<IShopItemDescription>();

        float fStdCosts = 0;
        float fStdTime = 0;
        int idx = 0;
        int percent = 0;

        CCombinedCharListEntry firstEntry = null;

        foreach (CEntityDescription entry in items)
        {
            // Skipped items do not advance idx, so the added rows stay numbered 0, 1, 2 without
            // gaps, which ChangeSelectedPersonal and FetchCharDescForItemId rely on.
            if (entry.m_ShopCategory != catString)
                continue;

            // fetch infos
            var personalDesc = entry as CEntityDescriptionCharacter;
            CCombinedCharListEntryParam param = new CCombinedCharListEntryParam();
            var constructDesc = personalDesc.m_ConstructionDesc;
            var costs = constructDesc.resourceCosts;
            int curCosts = costs.GetRowValueByTypeOrNull(CRTypes.EResourceType.RC);
            var prodDesc = entry.GetProducerDescription<CPersonalLifetimeProducer>();
            if (prodDesc == null)
                throw new GameConfigException("No CPersonalLifetimeProducer attached on Personal Description!!!");
            var curTime = prodDesc.m_Time;

            // The first listed entry is the reference: its cost and time set the baseline, and its
            // own percent stays 0.
            if (idx == 0)
            {
                // first entry is the base for percent
                fStdCosts = curCosts;
                fStdTime = curTime;
            }
            else
            {
                // calc percent relative "gain" from first entry
                float fCurCosts = curCosts;
                float fCurTime = curTime;

                // time diff factor
                float timeDiffFactor = fCurTime / fStdTime;
                // now get simulated costs by timediff (faster worker)
                float costsFactor = timeDiffFactor * fStdCosts;
                // cost efficent
                float costEfficency = fCurCosts / costsFactor;

                if (costEfficency <= 0)
                {
                    percent = 0;
                }
                else if (costEfficency > 1)
                {
                    percent = Mathf.FloorToInt((costEfficency - 1) * 100);
                }
                else
                {
                    percent = -1 * Mathf.FloorToInt((1 - costEfficency) * 100);
                }
            }

            // The last argument marks the entry as a shop entry rather than a garage entry;
            // percent is the value computed above.
            param.InitPersonalEntry(personalDesc, idx, percent, false);

            var ctr = ParentLogic.ListComponent.AddListElement<CCombinedCharListEntry>(param) as CCombinedCharListEntry;

            if (idx == 0)
                firstEntry = ctr;

            idx++;
        }

        // Preselects the first row and builds its hire message.
        ChangeSelectedPersonal(0);
        ParentLogic.ListComponent.LayoutList();
        ParentLogic.ListComponent.ScrollTo(firstEntry);

        // Scrolling is only enabled when at least four items were fetched for the category.
        if (items.Count < 4)
            ParentLogic.ListComponent.ActivateScrollRect(false);
        else
            ParentLogic.ListComponent.ActivateScrollRect(true);
    }

    private void InitGarageContent()
    {
        // The garage list is kept in a field because BuyChainResultCallback maps the bought row
        // back to its garage entity.
        m_GaragePersonalList = HarborMaster.CGarageManager.Instance.GetEntitiesByType(EGarageEntryType.PERSONAL);

        var headerParam = new CCombinedGiftHeaderParam(8021);
        // The header takes list element 0, which is why garage rows start at idx 1.
        ParentLogic.ListComponent.AddListElement<CCombinedGiftHeaderListEntry>(headerParam);

        float fStdCosts = 0;
        float fStdTime = 0;
        // Row n in the list corresponds to m_GaragePersonalList[n - 1]; e.g. row 3 is garage
        // entity 2.
        int idx = 1;

        CCombinedCharListEntry firstEntry = null;
        foreach (var entity in m_GaragePersonalList)
        {
            var personalDesc = (CEntityDescriptionCharacter)entity.Description;
            CCombinedCharListEntryParam param = new CCombinedCharListEntryParam();
            // Garage rows get 0 percent and the garage flag set.
            param.InitPersonalEntry(personalDesc, idx, 0, true);

            var ctr = ParentLogic.ListComponent.AddListElement<CCombinedCharListEntry>(param) as CCombinedCharListEntry;
            if (idx == 0)
                firstEntry = ctr;

            idx++;
        }

        // Row 1 is the first garage entry, since row 0 is the header.
        ChangeSelectedPersonal(1);
        ParentLogic.ListComponent.LayoutList();
        ParentLogic.ListComponent.ScrollTo(firstEntry);
    }

    public void UpdateNewItemsFlagOnCategoryToggle(Toggle _toggle)
    {
        // Only toggles named "btnCAT_<id>" are handled; the part after the first underscore must
        // be a decimal number, e.g. "btnCAT_0" gives 0.
        if(_toggle.name.StartsWith("btnCAT_"))
        {
            int id = System.Convert.ToInt32(_toggle.name.Split('_')[1]);
            // Category 0 is garage content: its NEW icon shows while the garage holds at least one
            // personal entry, and every other category's icon is always hidden.
            if(id == 0)
            {
                var garage = HarborMaster.CGarageManager.Instance.GetEntitiesByType(EGarageEntryType.PERSONAL);
                bool isOn = garage.Count > 0;
                var icon = CUnityUtils.FindScript<RectTransform>(_toggle.gameObject, "Icon_NEW");
                if (icon != null)
                {
                    icon.gameObject.SetActive(isOn);
                }
            }
            else
            {
                var icon = CUnityUtils.FindScript<RectTransform>(_toggle.gameObject, "Icon_NEW");
                if (icon != null)
                {
                    icon.gameObject.SetActive(false);
                }
            }
        }
    }

    public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);
        // For personal entries, a release more than 10 pixels from the pointer-down position
        // counts as the end of a drag, so it does not also select the row; all other buttons
        // always pass through.
        if (_EventIdentifier.StartsWith(CCombinedCharListEntry.PersonalPrefix))
        {
            // is this a real drag event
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
            // Pressing a personal entry while the panel is open records where the press happened
            // and runs the purchase check early, so a blocking reason is shown before a drag
            // starts.
            case EventTriggerType.PointerDown:
                if (_Button.name.StartsWith(CCombinedCharListEntry.PersonalPrefix))
                {
                    if (ParentLogic.AnimHelper.CurState == CCombinedAnimHelper.eANIM_STATE.STATE_OPEN)
                    {
                        m_vPointerDownPos = Input.mousePosition;
                        // Entry names carry the row index after the first underscore, e.g.
                        // "<prefix>_3" gives row 3.
                        int idx = System.Convert.ToInt32(_Button.name.Split('_')[1]);
                        TestBuyPersonal(idx);
                    }
                }
                break;
        }
    }

    public override void OnUGuiButtonEvent(EventTriggerType _EventType, Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonEvent(_EventType, _Button, _EventIdentifier);

        switch (_EventType)
        {
            // Starting a drag selects the row and, if the purchase check passes, requests a
            // temporary character; the rest continues in OnCharacterCreated.
            case EventTriggerType.BeginDrag:
                if (_EventIdentifier.StartsWith(CCombinedCharListEntry.PersonalPrefix))
                {
                    if (ParentLogic.AnimHelper.CurState == CCombinedAnimHelper.eANIM_STATE.STATE_OPEN)
                    {
                        int idx = Convert.ToInt32(_EventIdentifier.Split('_')[1]);
                        ChangeSelectedPersonal(idx);
                        if (TestBuyPersonal(idx))
                            CreatePersonal(idx);
                    }
                }
                break;
        }
    }

    private void HandleButtonInput(Selectable _Button, string _EventIdentifier)
    {
        // Category toggles go to OnCatChanged; personal entries are only selected while the panel
        // is fully open.
        if (_Button as Toggle != null && _EventIdentifier.StartsWith("btnCAT"))
        {
            OnCatChanged();
        }
        if (_EventIdentifier.StartsWith(CCombinedCharListEntry.PersonalPrefix))
        {
            if (ParentLogic.AnimHelper.CurState == CCombinedAnimHelper.eANIM_STATE.STATE_OPEN)
            {
                int idx = Convert.ToInt32(_EventIdentifier.Split('_')[1]);
                ChangeSelectedPersonal(idx);
            }
        }
    }

    public void OnCatChanged()
    {
        if (m_CatToggleGrp == null)
            return;

        // Reads the first active toggle of the group; with an allow-switch-off group there may be
        // none, in which case toggle is treated as null below.
        var cur = m_CatToggleGrp.ActiveToggles().GetEnumerator();
        cur.MoveNext();
        Toggle toggle = cur.Current;

        // Falls back to the current category, or to MANGER (1) when none is built yet; e.g. with
        // m_iCurCat = -1 and no valid toggle, MANGER is built.
        var toInitCat = m_iCurCat;
        if (toInitCat < 0)
            toInitCat = (int)eSHOP_CATEGORY.MANGER;

        if (toggle != null && toggle.name.StartsWith("btnCAT_"))
        {
            toInitCat = Convert.ToInt32(toggle.name.Split('_')[1]);
        }

        // Returning here keeps an unchanged list and avoids reopening the panel.
        if (m_iCurCat == toInitCat)
            return;

        // Forces the panel fully open before rebuilding, e.g. when the category changes while it
        // is half open.
        ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_OPEN);

        InitCategory(toInitCat);

        if (toggle != null)
        {
            UpdateNewItemsFlagOnCategoryToggle(toggle);
        }
    }

    private void ChangeSelectedPersonal(int _idx)
    {
        m_SelectedPersonalIdx = _idx;
        // The previous selection and hire message are dropped first, so an index with no row
        // leaves nothing selected and no message.
        ParentLogic.ListComponent.ClearSelection();
        m_HireMessage = null;

        var instanceEntry = ParentLogic.ListComponent.GetListElement<CCombinedCharListEntry>(_idx);
        if (instanceEntry != null)
        {
            ParentLogic.ListComponent.SetSelected(instanceEntry);

            string txt = CDralaviaLocaManager.GetInstance().Get(8401);
            string typeStr = instanceEntry.GetPersonalTypeName();

            if (!String.IsNullOrEmpty(txt) && !String.IsNullOrEmpty(typeStr))
            {
                // The localized text carries a "#TYPE#" placeholder that is replaced with the
                // entry's personal type name.
                txt = txt.Replace("#TYPE#", typeStr);
                m_HireMessage = new CMessageHUDObject();
                m_HireMessage.Style = MessageHUDStyle.MessageBoxQuestHint;
                m_HireMessage.Type = MessageHUDType.INSTANT;
                // The message is built here but shown only after a successful purchase.
                m_HireMessage.DisplayTime = 3;
                m_HireMessage.Icon = instanceEntry.GetPersonalSprite();
                m_HireMessage.Message = txt;
            }
        }
    }

    CEntityDescriptionCharacter FetchCharDescForItemId(int _id)
    {
        // _id is a list row index, so the result depends on the list currently shown; header rows
        // or missing rows yield null.
        var entry = ParentLogic.ListComponent.GetListElement<CCombinedCharListEntry>(_id);
        if (entry != null)
        {
            return entry.GetPersonalDescription();
        }
        return null;
    }

    private CEntityPersonal CreatePersonal(int _id)
    {
        var personalDesc = FetchCharDescForItemId(_id);
        if (personalDesc != null)
        {
            // Creation goes through a callback, and OnCharacterCreated continues the drag once the
            // character exists.
            CEntityPersonal newPersonal = CEntityFactory.Instance.CreateCharacterTemporary(personalDesc, OnCharacterCreated) as CEntityPersonal;
            m_CreatedPersonalTableId = _id;
            return newPersonal;
        }

        return null;
    }

    private bool TestBuyPersonal(int _id)
    {
        m_CreatedPersonalTableId = _id;
        // Garage entries are already owned, so they pass without a construction check.
        if (m_iCurCat == (int)eSHOP_CATEGORY.GARAGE_CONTENT)
            return true;

        var personalDesc = FetchCharDescForItemId(_id);
        if (personalDesc != null)
        {
            // Resource shortfalls pass here; any other non-Ok result shows the cannot-construct
            // dialog and returns false, which stops BeginDrag from creating a character.
            var resTable = personalDesc.m_ConstructionDesc.CanConstruct();

            // we dont show dialog on just not enough cash, as we hand this over to the drop check that will do this  not here
            if (resTable.result == CanConstructResult.Ok || resTable.result == CanConstructResult.NotEnoughResources)
                return true;
            else
                CDialogHelper.ShowCannotConstructDialog(resTable);
        }

        return false;
    }

    public void OnCharacterCreated(CEntityCharacterCore _char)
    {
        // Other character types are ignored, so no drag starts for them.
        if (_char != null && _char is CEntityPersonal)
        {
            // Half-opening the panel and selecting and dragging the new character hands the
            // pointer to the world; the filter set below holds this character until the panel
            // reopens.
            ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_HALF_OPEN);
            CHorseFarmCamera.ClearScrollPrevented();
            CSelectionManager.Instance.SelectEntity(_char, true);
            m_SelectionFilter.m_objFilter = _char;
            CSelectionManager.Instance.BeginDrag(true);
            m_DropOnPersonalBld = null;
            m_CreatedPersonal = _char as CEntityPersonal;

            foreach (var hudSlot in m_HudSlots)
            {
                hudSlot.ChangeDestinationChar(_char);
            }

            // Highlights only personal buildings with unbound slots as drop targets;
            // OnDropPersonal and the closing state clear them again.
            CQuickLinkHandler.Instance.InitTargets(typeof(CEntityPersonalBuilding), /*_highlightUnboundSlotsOnly=*/true);
        }
    }

    public void OnDropPersonal(CEntityPersonal _personal, CEntityPersonalBuilding _personalBld, bool bValidDrop)
    {
        CQuickLinkHandler.Instance.ClearTarget();

        // Both branches act only when the dropped character is the one this panel created, so
        // drops of other characters are ignored apart from clearing the targets.
        if (bValidDrop == false && m_CreatedPersonal == _personal)
        {
            CEntityManager.Instance.RemoveSpawnedEntity();
            CEntityManager.Instance.RemoveEntity(_personal);
            ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_OPEN);
            m_CreatedPersonal = null;
            m_DropOnPersonalBld = null;

            foreach (var hudSlot in m_HudSlots)
            {
                // After a failed drop the HUD slots receive the currently selected row instead of
                // the removed character.
                hudSlot.SetBuyPersonalData(m_SelectedPersonalIdx);
            }
        }
        else if (bValidDrop == true && m_CreatedPersonal == _personal)
        {
            m_DropOnPersonalBld = _personalBld;

            // garage 
            if (m_iCurCat == (int)eSHOP_CATEGORY.GARAGE_CONTENT)
            {
                // Garage entries are free, so an accepted result is passed in directly; the dummy
                // params are fine because the garage path in BuyChainResultCallback never reads
                // them as buy params.
                CDialogParams dialogParams = new CDialogParams("dummy");
                CDialogResult result = new CDialogResult(dialogParams, true);

                BuyChainResultCallback(result);
            }
            else
            {
                var personalDesc = FetchCharDescForItemId(m_CreatedPersonalTableId);
                if (personalDesc != null)
                {
                    var constructDesc = personalDesc.m_ConstructionDesc;
                    // The buy dialog always asks and reports back through BuyChainResultCallback
                    // with the construction costs and rewards.
                    CDialogHelper.HandleBuyChain(CDialogHelper.eBUYCHAIN_PREASK_METHOD.ALLWAYS_ASK, 803117, constructDesc.m_RequiredLevel,
                    constructDesc.resourceCosts, constructDesc.resourceReward, BuyChainResultCallback);
                }
            }
        }
    }

    private void BuyChainResultCallback(CDialogResult result)
    {
        if (result != null && result.m_bOk)
        {
            CDralaviaDebug.Log("PERSONAL CONSTRUCT SUCCESS");

            // The temporary character becomes a real spawned one only after an accepted result.
            CEntityFactory.Instance.SpawnTemporaryCharacter(m_CreatedPersonal);


            if (m_iCurCat == (int)eSHOP_CATEGORY.GARAGE_CONTENT)
            {
                // Converts the list row back to a garage index by subtracting the header row, e.g.
                // row 1 removes garage entity 0.
                var entity = m_GaragePersonalList[m_CreatedPersonalTableId-1];
                var kpiData = new HarborMaster.KPI.CGarageEntityKPI(HarborMaster.KPI.EKPIType.GARAGE_ENTRY_CLAIMED, HarborMaster.KPI.EKPIReason.REASON_PERSONAL_BOUGHT, m_CreatedPersonal.EntityId);
                kpiData.entityUID = m_CreatedPersonal.uid;
                kpiData.garageEntryUID = entity.uid;
                HarborMaster.CGarageManager.Instance.RemoveEntity(entity, kpiData);
            }
            else
            {
                // eat the cost
                m_CreatedPersonal.DescriptionContainer.CharacterDescription.m_ConstructionDesc.ConsumeResources(new HarborMaster.KPI.CResourceKPI(HarborMaster.KPI.EKPIReason.REASON_PERSONAL_BOUGHT, -1, m_CreatedPersonal.uid), (result.m_DialogParams as CBuyDialogParams).m_CostTable);


                // create claim icons on personal visual
                CResourceTable outTable = (result.m_DialogParams as CBuyDialogParams).m_OutTable;
                if (outTable != null)
                {
                    List<CResourceItemData> resItemList = outTable.GenerateResourceItems();
                    for (int i = 0; i < resItemList.Count; i++)
                    {
                        CResourceItemData resItem = resItemList[i];
                        // Each reward item is credited to the player and gets a claim icon at the
                        // character's claim position; without a visual, the icon falls back to the
                        // zero vector after the error log.
                        CPlayerManager.Instance.AdjustResourceAmount(resItem.type, resItem.amount, /*_isWarmup=*/false, new HarborMaster.KPI.CResourceKPI(HarborMaster.KPI.EKPIReason.REASON_PERSONAL_BOUGHT, -1, m_CreatedPersonal.uid));
                        Vector3 vClaimScreenPos = Vector3.zero;
                        if (m_CreatedPersonal.Visual != null)
                        {
                            vClaimScreenPos = m_CreatedPersonal.Visual.GetClaimPosition();
                        }
                        else
                        {
                            CDralaviaDebug.LogError("Personal Visual is null !!!!!!!!!!!!!!!!!!!!");
                        }

                        var clm = CMainGUI.Instance.CreateClaimIcon(resItem, vClaimScreenPos, m_CreatedPersonal);
                        clm.SetIconClaimTime(/*_fDefaultWaitTime=*/1.0f);
                    }
                }
            }

            // last char selection cleanup
            foreach (var hudSlot in m_HudSlots)
            {
                hudSlot.ChangeDestinationChar(null);
            }

            // A completed hire closes the panel and releases the character before the queued hire
            // message is shown.
            ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_CLOSING);
            m_CreatedPersonal = null;

            if (m_HireMessage != null)
            {
                CMessageHUD.Instance.DisplayMessage(m_HireMessage);
            }
        }
        else
        {
            CDralaviaDebug.Log("PERSONAL CONSTRUCT FAILED OR ABBORT");
            // A rejected or cancelled purchase removes the temporary character, reopens the panel
            // and resets the premium buy option, so the next attempt starts from defaults.
            CEntityManager.Instance.RemoveSpawnedEntity();
            CEntityManager.Instance.RemoveEntity(m_CreatedPersonal);
            ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_OPEN);

            m_CreatedPersonal.DescriptionContainer.CharacterDescription.m_ConstructionDesc.ResetPremiumBuyOption();
            m_CreatedPersonal = null;
            m_DropOnPersonalBld = null;

            // last char selection cleanup
            foreach (var hudSlot in m_HudSlots)
            {
                hudSlot.ChangeDestinationChar(null);
            }
        }
    }

    /// <summary>
    /// Called with the panel's new animation state; closing clears the drop-target highlights, and
    /// opening restores the personal shop mode and releases the dragged character from the
    /// selection filter.
    /// </summary>
    public void NotifyAnimStateChange(CCombinedAnimHelper.eANIM_STATE _newState)
    {
        switch (_newState)
        {
            case CCombinedAnimHelper.eANIM_STATE.STATE_CLOSING:
                CQuickLinkHandler.Instance.ClearTarget();
                break;

            case CCombinedAnimHelper.eANIM_STATE.STATE_CLOSED:
                break;

            case CCombinedAnimHelper.eANIM_STATE.STATE_OPEN:
                CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.PERSONAL_SHOP);
                m_SelectionFilter.m_objFilter = null;
                break;

            case CCombinedAnimHelper.eANIM_STATE.STATE_HALF_OPEN:
                break;
        }
    }
}
