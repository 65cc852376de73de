/*
 * Fills the combined GUI's list with the buildings of the selected category and turns a tap or
 * drag on an entry into placing that building on the grid. Activation subscribes to empty clicks,
 * prepares the category toggles and opens a start category; deactivation undoes these and drops
 * any preview still waiting. A construction sets m_bConstructionRunning, half-opens the panel,
 * subscribes to the construction HUD's finished and failed events and spawns the preview in edit
 * mode. EndConstruction clears the flag and unsubscribes; until then no other construction can
 * start and the list is not rebuilt. New constructions are accepted only while the animation
 * helper reports the panel fully open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using HarborMaster.KPI;

/// <summary>
/// The building shop panel of the combined GUI. Category toggles "btnCAT_&lt;n&gt;" pick the
/// list: 0 is the garage (stored buildings), n &gt; 0 the shop category "Buildings&lt;n&gt;".
/// Tapping or dragging an entry spawns a preview of the building on the grid in edit mode; the
/// construction HUD then places it (paying stage 1, or taking it from the garage) or aborts it.
/// </summary>
public class CCombinedGuiBuildingShopComponent : CGuiLogicComponent
{
    /// <summary>
    /// Only the garage and the inactive marker have names; shop categories use their plain positive
    /// numbers.
    /// </summary>
    public enum eSHOP_CATEGORY
    {
        NONE = -1,
        GARAGE_CONTENT = 0
    }

    /// <summary>
    /// Used both to build category names and, on activation, to parse a building's category number
    /// back out of its name.
    /// </summary>
    public static string CategoriesPrefix = "Buildings";
    /// <summary>
    /// Null when the hosting GUI logic is not a CCombinedGui, because of the "as" cast; Params and
    /// every list call read through it.
    /// </summary>
    public CCombinedGui ParentLogic { get { return GuiLogic as CCombinedGui; } }
    public CCombinedGuiParams Params { get { return ParentLogic.Params; } }

    /// <summary>
    /// For example, 3 gives "Buildings3". The garage number 0 is never looked up in the shop cache
    /// this way.
    /// </summary>
    public static string GetCategoryStringId(int _catId)
    {
        return CategoriesPrefix + _catId.ToString();
    }

    /// <summary>
    /// NONE (-1) while the shop is inactive. InitCategory sets it, and NotifyAnimStateChange
    /// rebuilds only when it is 0 or more.
    /// </summary>
    private int m_iCurCat = (int)eSHOP_CATEGORY.NONE;
    private ToggleGroup m_CatToggleGrp = null;
    private Toggle[] m_CatToggles = null;

    /// <summary>
    /// The garage entries last listed. Construction from the garage looks its entry up again by uid
    /// instead of using this list.
    /// </summary>
    private List<HarborMaster.CGarageEntity> m_GarageStationaryList = new List<HarborMaster.CGarageEntity>();
    /// <summary>
    /// Screen position of the last press on a building entry, compared on release to tell a tap
    /// from a scroll.
    /// </summary>
    private Vector3 m_vPointerDownPos = Vector3.zero;
    /// <summary>
    /// True from spawning a preview until EndConstruction runs. It blocks a second construction and
    /// list rebuilds on reopening.
    /// </summary>
    private bool m_bConstructionRunning = false;

    /// <summary>
    /// Filled and sorted by id in InitStreetCache; null before that.
    /// </summary>
    private List<CEntityDescriptionStreet> m_StreetCache = null;

    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();
        // Registered here and removed in OnDeinitGuiElements in reverse order, around the base
        // calls.
        CGuiLogicBase.AddToQuicklinkCloseable(ParentLogic);
    }

    protected override void OnDeinitGuiElements()
    {
        CGuiLogicBase.RemoveFromQuicklinkCloseable(ParentLogic);
        base.OnDeinitGuiElements();
    }

    protected override void OnActivate()
    {
        base.OnActivate();

        // Paired with the removal in OnDeactivate, so the handler stops once the shop is gone.
        CSelectionManager.Instance.onEmptyClick += OnEmptyClick;

        InitCategoryToggles();

        // A shop opened for a building (e.g. from a wish quick link) starts in that building's
        // category; otherwise in the first shop category.
        int startCat = 1;
        if (Params != null && Params.MarkBuildingId >= 0)
        {
            string catName = CSingleton<CShopDataCache>.GetInstance().GetEntitieCategoryName(Params.MarkBuildingId);
            int markedCat;
            // For example, a category name "Buildings4" yields 4. A null name, a name without the
            // prefix, or a non-numeric tail keeps category 1.
            if (catName != null && catName.StartsWith(CategoriesPrefix) && int.TryParse(catName.Substring(CategoriesPrefix.Length), out markedCat))
            {
                startCat = markedCat;
            }
        }
        SelectCategoryToggle(startCat);
        // InitCategory stores the category, so a later OnCatChanged for the same toggle does not
        // rebuild the list.
        InitCategory(startCat);

        // TryStartConstruction accepts entries only in this open state.
        ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_OPEN);
    }

    protected override void OnDeactivate()
    {
        CSelectionManager.Instance.onEmptyClick -= OnEmptyClick;

        // A preview still waiting to be placed when the shop goes is dropped.
        if (m_bConstructionRunning)
        {
            EndConstruction();
            // Edit mode was turned on by TryStartConstruction, so it is turned off here together
            // with the HUD unsubscription.
            CEntityManager.Instance.DisableEditMode();
        }
        // Back to NONE, so a later OPEN notification does not rebuild the list of an inactive
        // shop.
        m_iCurCat = (int)eSHOP_CATEGORY.NONE;

        base.OnDeactivate();
    }

    public void OnEmptyClick(CEntity _entity)
    {
        // Only a click that hit no entity closes the panel, and only while it is fully open.
        // During placement the panel is half open, so such clicks are ignored.
        if (ParentLogic.AnimHelper.CurState == CCombinedAnimHelper.eANIM_STATE.STATE_OPEN && _entity == null)
        {
            ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_CLOSING);
        }
    }

    public void NotifyAnimStateChange(CCombinedAnimHelper.eANIM_STATE _newState)
    {
        switch (_newState)
        {
            case CCombinedAnimHelper.eANIM_STATE.STATE_CLOSING:
                CQuickLinkHandler.Instance.ClearTarget();
                break;
            case CCombinedAnimHelper.eANIM_STATE.STATE_OPEN:
                // Back in the shop: limits and affordability may have changed.
                if (m_iCurCat >= 0 && !m_bConstructionRunning)
                {
                    InitCategory(m_iCurCat);
                }
                break;
        }
    }

    /// <summary>
    /// Run once at start (preload of the combined GUI): reads the street descriptions and loads
    /// their pictures, so the shop does not wait for them when it first shows streets.
    /// </summary>
    public void InitStreetCache(Transform _screenRoot)
    {
        // Rebuilt on each call from every street description in the registry.
        m_StreetCache = new List<CEntityDescriptionStreet>();
        foreach (CDescription desc in CDescriptionRegistry.Instance.Descriptions.Values)
        {
            CEntityDescriptionStreet street = desc as CEntityDescriptionStreet;
            if (street != null)
            {
                m_StreetCache.Add(street);
                // The sprite is requested only so that it gets loaded; the returned picture is not
                // kept.
                CEntitySpriteInfo.Instance.GetBuildingSprite(street.m_Name);
            }
        }
        // Ascending by id through subtraction. For example, ids 12 and 5 compare as 7, so 5 comes
        // first.
        m_StreetCache.Sort((a, b) => a.m_Id - b.m_Id);
        CDralaviaDebug.Log("Building shop street cache: " + m_StreetCache.Count + " streets under " + (_screenRoot != null ? _screenRoot.name : "-"));
    }

    #region categories
    private void InitCategoryToggles()
    {
        m_CatToggleGrp = FindElement<ToggleGroup>("Categories", true);
        // Collects every toggle anywhere below the group, and each one gets its NEW marker
        // refreshed.
        m_CatToggles = m_CatToggleGrp.gameObject.GetComponentsInChildren<Toggle>();
        foreach (Toggle toggle in m_CatToggles)
        {
            UpdateNewItemsFlagOnCategoryToggle(toggle);
        }
    }

    private void SelectCategoryToggle(int _catId)
    {
        foreach (Toggle toggle in m_CatToggles)
        {
            // Matches by name, for example category 2 matches "btnCAT_2". If no toggle matches,
            // none is changed.
            if (toggle.name == "btnCAT_" + _catId)
            {
                toggle.isOn = true;
            }
        }
    }

    public void UpdateNewItemsFlagOnCategoryToggle(Toggle _toggle)
    {
        if (!_toggle.name.StartsWith("btnCAT_"))
        {
            return;
        }
        // Takes the text after the first underscore, for example "btnCAT_3" gives 3.
        // Convert.ToInt32 throws if that text is not a number.
        int catId = Convert.ToInt32(_toggle.name.Split('_')[1]);
        bool bNew;
        if (catId == (int)eSHOP_CATEGORY.GARAGE_CONTENT)
        {
            // For the garage, the marker shows whenever any stationary building is stored there.
            bNew = HarborMaster.CGarageManager.Instance.GetEntitiesByType(EGarageEntryType.STATIONARY).Count > 0;
        }
        else
        {
            bNew = CSingleton<CShopDataCache>.GetInstance().HasCategoryNewUnlocks(GetCategoryStringId(catId));
        }
        RectTransform iconNew = CUnityUtils.FindScript<RectTransform>(_toggle.gameObject, "Icon_NEW");
        // The NEW marker is optional; a toggle without one is left unchanged.
        if (iconNew != null)
        {
            iconNew.gameObject.SetActive(bNew);
        }
    }

    public void OnCatChanged()
    {
        if (m_CatToggleGrp == null)
        {
            return;
        }
        // Reads the first toggle the group reports as active.
        IEnumerator<Toggle> selected = m_CatToggleGrp.ActiveToggles().GetEnumerator();
        selected.MoveNext();
        Toggle selectedToggle = selected.Current;
        if (selectedToggle != null && selectedToggle.name.StartsWith("btnCAT_"))
        {
            int catId = Convert.ToInt32(selectedToggle.name.Split('_')[1]);
            // Pressing the category already shown does not rebuild the list.
            if (catId != m_iCurCat)
            {
                InitCategory(catId);
            }
        }
    }

    private void InitCategory(int _catId)
    {
        // Stored before the list is built; OnCatChanged and NotifyAnimStateChange compare against
        // it.
        m_iCurCat = _catId;
        ParentLogic.ListComponent.ClearList();

        CCombinedBuildingListEntry markedEntry = null;
        if (_catId == (int)eSHOP_CATEGORY.GARAGE_CONTENT)
        {
            // The garage list starts with a header entry built from 8020.
            ParentLogic.ListComponent.AddListElement<CCombinedGiftHeaderListEntry>(new CCombinedGiftHeaderParam(8020));

            // Fetched again on each rebuild, so entries taken out of the garage drop off the next
            // time the list is built.
            m_GarageStationaryList = HarborMaster.CGarageManager.Instance.GetEntitiesByType(EGarageEntryType.STATIONARY);
            foreach (HarborMaster.CGarageEntity entity in m_GarageStationaryList)
            {
                CCombinedBuildingListEntryParam param = new CCombinedBuildingListEntryParam();
                param.InitBldEntry(entity.Description as CEntityDescriptionStationary, true, entity.uid);
                ParentLogic.ListComponent.AddListElement<CCombinedBuildingListEntry>(param);
            }
        }
        else
        {
            string catString = GetCategoryStringId(_catId);
            // A null result leaves the category with no entries.
            List<IShopItemDescription> items = CSingleton<CShopDataCache>.GetInstance().GetAllEntitiesInCategoryOrNull(catString);
            if (items != null)
            {
                foreach (IShopItemDescription item in items)
                {
                    CEntityDescriptionStationary desc = item as CEntityDescriptionStationary;
                    // Shop items that are not stationary buildings get no entry.
                    if (desc == null)
                    {
                        continue;
                    }
                    CCombinedBuildingListEntryParam param = new CCombinedBuildingListEntryParam();
                    param.InitBldEntry(desc, false);
                    CCombinedBuildingListEntry entry = ParentLogic.ListComponent.AddListElement<CCombinedBuildingListEntry>(param) as CCombinedBuildingListEntry;
                    // The marked building is remembered, then selected and scrolled to after
                    // layout.
                    if (Params != null && desc.m_Id == Params.MarkBuildingId)
                    {
                        markedEntry = entry;
                    }
                }
            }

            // The category has been seen now.
            CSingleton<CShopDataCache>.GetInstance().ClearNewUnlocksOfCategory(catString);
            // Refreshes the HUD's new-unlocks flag now that this category's flags are cleared.
            CMainGUI.Instance.UpdateNewShopUnlocksAvailableFlag();
        }

        ParentLogic.ListComponent.LayoutList();
        if (markedEntry != null)
        {
            ParentLogic.ListComponent.SetSelected(markedEntry);
        }
        // ScrollTo also runs when no building is marked and then receives null.
        ParentLogic.ListComponent.ScrollTo(markedEntry);
    }
    #endregion

    #region input
    public override void OnUGuiEvent(EventTriggerType _EventType, Selectable _Button)
    {
        base.OnUGuiEvent(_EventType, _Button);
        // Remembers where a press on a building entry began; OnUGuiButtonReleased measures the
        // release against it.
        if (_EventType == EventTriggerType.PointerDown && _Button.name.StartsWith(CCombinedBuildingListEntry.GetPrefix(false)))
        {
            m_vPointerDownPos = Input.mousePosition;
        }
    }

    public override void OnUGuiButtonEvent(EventTriggerType _EventType, Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonEvent(_EventType, _Button, _EventIdentifier);
        // Dragging an entry out of the list starts its construction.
        if (_EventType == EventTriggerType.BeginDrag && _EventIdentifier.StartsWith(CCombinedBuildingListEntry.GetPrefix(false)))
        {
            TryStartConstruction(GetEntryId(_EventIdentifier));
        }
    }

    public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);

        // Releasing a category toggle may switch the list.
        if ((_Button as Toggle) != null && _EventIdentifier.StartsWith("btnCAT"))
        {
            OnCatChanged();
        }
        else if (_EventIdentifier.StartsWith(CCombinedBuildingListEntry.GetPrefix(false)))
        {
            // A release far from the press was a scroll, not a tap.
            if ((Input.mousePosition - m_vPointerDownPos).magnitude > 10.0f)
            {
                // For example, a press at (100,200) released at (100,215) moved 15 pixels, which
                // is more than 10, so nothing starts.
                return;
            }
            TryStartConstruction(GetEntryId(_EventIdentifier));
        }
    }

    private static int GetEntryId(string _EventIdentifier)
    {
        // The number that follows the entry prefix, for example the prefix plus "42" gives 42.
        return Convert.ToInt32(_EventIdentifier.Substring(CCombinedBuildingListEntry.GetPrefix(false).Length));
    }
    #endregion

    #region construction
    /// <summary>
    /// _id is the building's description id, or in the garage category the garage entry's uid.
    /// A building that cannot be built (level, friendship, required building, limit) shows why;
    /// one the player cannot afford yet is still placed, and the purchase then asks for the
    /// missing resources.
    /// </summary>
    private void TryStartConstruction(int _id)
    {
        // Only one construction runs at a time, and only from the fully open panel.
        if (ParentLogic.AnimHelper.CurState != CCombinedAnimHelper.eANIM_STATE.STATE_OPEN || m_bConstructionRunning)
        {
            return;
        }

        CSpawnStationaryParams spawnParams = new CSpawnStationaryParams();
        if (m_iCurCat == (int)eSHOP_CATEGORY.GARAGE_CONTENT)
        {
            HarborMaster.CGarageEntity garageEntity = HarborMaster.CGarageManager.Instance.GetEntityByUID(_id);
            // A garage uid that no longer exists starts nothing.
            if (garageEntity == null)
            {
                return;
            }
            spawnParams.GarageEntity = garageEntity;
            spawnParams.Description = garageEntity.Description as CEntityDescriptionStationary;
        }
        else
        {
            CEntityDescriptionStationary desc = CDescriptionRegistry.Instance.GetStationaryDescription(_id);

            int limit = desc.GetBuildLevelLimit(CPlayerManager.Instance.Level);
            // A negative limit means no limit at the player's level. Otherwise, for example, a
            // limit of 2 with 2 already counted stops here.
            if (limit >= 0 && CEntityManager.Instance.GetNumStationariesOfType(desc.m_Id, true) >= limit)
            {
                // The entry already shows the limit ("2/2"); the refusal is only sounded.
                CAudioManager.Instance.Play("sfx_hud_error");
                return;
            }

            CanConstructResultInfo info = desc.CanConstructStage(1);
            if (info.result != CanConstructResult.Ok && info.result != CanConstructResult.NotEnoughResources)
            {
                CDialogHelper.ShowCannotConstructDialog(info);
                return;
            }
            spawnParams.Description = desc;
        }

        // OnConstructionPlaced takes a placed building out of the garage. OnConstructionAborted
        // does nothing; the shop's own cleanup runs in OnHudConstructionFinished.
        spawnParams.OnSuccess = OnConstructionPlaced;
        spawnParams.OnAbort = OnConstructionAborted;

        m_bConstructionRunning = true;
        // Half open, the panel ignores empty clicks and entries until the construction ends.
        ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_HALF_OPEN);

        // Both handlers are removed again in EndConstruction.
        CBuildingHUDConstruction.Instance.onHudCunstructionFinished += OnHudConstructionFinished;
        CBuildingHUDConstruction.Instance.onHudCunstructionFailed += OnHudConstructionFailed;

        // Edit mode is turned on before the spawn and turned off again in
        // OnHudConstructionFinished or OnDeactivate.
        CEntityManager.Instance.EnableEditMode();
        CEntityFactory.Instance.CreateAndSpawnStationary(spawnParams);
    }

    private void OnConstructionPlaced(CEntityGridObject _entity, CSpawnStationaryParams _params)
    {
        if (_params.GarageEntity != null)
        {
            // The KPI record passed with the removal carries both the built entity's uid and the
            // garage entry's uid.
            CGarageEntityKPI kpi = new CGarageEntityKPI(EKPIType.GARAGE_ENTRY_CLAIMED, EKPIReason.REASON_CLAIMED_FROM_GARAGE, _entity.EntityId);
            kpi.entityUID = _entity.uid;
            kpi.garageEntryUID = _params.GarageEntity.uid;
            HarborMaster.CGarageManager.Instance.RemoveEntity(_params.GarageEntity, kpi);
        }
    }

    private void OnConstructionAborted(CSpawnStationaryParams _params)
    {
    }

    /// <summary>
    /// The purchase failed for want of resources: the preview stays, and the player is told what
    /// is missing.
    /// </summary>
    private void OnHudConstructionFailed()
    {
        // Uses the preview currently spawned in edit mode; if it is not a stationary, no dialog is
        // shown.
        CEntityStationary spawned = CEntityManager.Instance.SpawnedEntity as CEntityStationary;
        if (spawned != null)
        {
            // Runs the stage-1 check again so the dialog reports what is missing now.
            CDialogHelper.ShowCannotConstructDialog(spawned.DescriptionContainer.StationaryDescription.CanConstructStage(1));
        }
    }

    /// <summary>
    /// After a placement the shop closes; after an abort it opens again.
    /// </summary>
    private void OnHudConstructionFinished(bool _bAborted)
    {
        // Runs before the panel reopens, because NotifyAnimStateChange skips rebuilding while a
        // construction runs.
        EndConstruction();
        CEntityManager.Instance.DisableEditMode();
        // The GUI mode goes back to DEFAULT whether the construction was placed or aborted.
        CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.DEFAULT);

        if (_bAborted)
        {
            ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_OPEN);
        }
        else
        {
            ParentLogic.AnimHelper.ChangeState(CCombinedAnimHelper.eANIM_STATE.STATE_CLOSING);
        }
    }

    private void EndConstruction()
    {
        m_bConstructionRunning = false;
        // The HUD may no longer exist; then there is nothing to unsubscribe from.
        if (CBuildingHUDConstruction.Instance != null)
        {
            CBuildingHUDConstruction.Instance.onHudCunstructionFinished -= OnHudConstructionFinished;
            CBuildingHUDConstruction.Instance.onHudCunstructionFailed -= OnHudConstructionFailed;
        }
    }
    #endregion
}
