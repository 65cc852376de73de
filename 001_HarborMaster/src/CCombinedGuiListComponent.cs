using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HarborMaster.Gui;

/// <summary>
/// List component of the combined GUI. It keeps the live entries in m_listElements and takes each
/// entry type from a static pool. It places the entries under the scroll content, stacks them
/// downwards in LayoutList and hands them back to their pools in ClearList.
/// </summary>
public class CCombinedGuiListComponent : CGuiLogicComponent
{
    /// <summary>
    /// Live entries in the order they were added. LayoutList stacks them in this order, and the
    /// index given to GetListElement refers to it.
    /// </summary>
    protected List<CCombinedBaseListEntry> m_listElements = new List<CCombinedBaseListEntry>();
    /// <summary>
    /// Root GameObjects of the entries. They are appended together with m_listElements in
    /// AddElement and cleared together with it in ClearList.
    /// </summary>
    protected List<GameObject> m_listObjectRoots = new List<GameObject>();

    /// <summary>
    /// The cast yields null when the owning logic is not a CCombinedGui, and Params would then fail
    /// on access.
    /// </summary>
    public CCombinedGui ParentLogic { get { return GuiLogic as CCombinedGui; } }
    public CCombinedGuiParams Params { get { return ParentLogic.Params; } }

    #region ObjectPools
    /// <summary>
    /// The templates are static and shared by every instance of this component. OnActivate assigns
    /// them, so the factory methods below can only clone after some instance has been activated.
    /// </summary>
    static RectTransform ms_TemplateBuildingEntry = null;
    static RectTransform ms_TemplateHorseEntry = null;
    static RectTransform ms_TemplateCharEntry = null;
    static RectTransform ms_TemplateGiftHeaderEntry = null;

    /// <summary>
    /// Each pool is static and gets a factory that clones the matching template. ClearList hands
    /// entries back to these pools, and ClearStaticData empties all four.
    /// </summary>
    static CItemPool<CCombinedBuildingListEntry> ms_PoolBuildingEntries  = new CItemPool<CCombinedBuildingListEntry>(50, CreateBuildingListElement);
    static CItemPool<CCombinedHorseListEntry> ms_PoolHorseEntries        = new CItemPool<CCombinedHorseListEntry>(50, CreateHorseListElement);
    static CItemPool<CCombinedCharListEntry> ms_PoolCharEntries          = new CItemPool<CCombinedCharListEntry>(25, CreateCharListElement);
    static CItemPool<CCombinedGiftHeaderListEntry> ms_PoolGiftHeaderEntries = new CItemPool<CCombinedGiftHeaderListEntry>(2, CreateGiftHeaderListElement);

    /// <summary>
    /// Clones the building template at world x = -3000; AddElement later reparents the clone and
    /// resets its local position to zero. The _Params argument is not read here, and the entry is
    /// bound to CCombinedGui.CurrentInstance rather than to this list.
    /// </summary>
    static CCombinedBuildingListEntry CreateBuildingListElement(object _Params)
    {
        GameObject elem = (GameObject)GameObject.Instantiate(ms_TemplateBuildingEntry.gameObject, new Vector3(-3000.0f, 0.0f, 0.0f), new Quaternion());
        CDralaviaDebug.Assert(elem != null, "Element from template " + ms_TemplateBuildingEntry.gameObject.name + " could not be instantiated.");
        RectTransform child = elem.GetComponent<RectTransform>();

        CCombinedBuildingListEntry NewEntry = new CCombinedBuildingListEntry();
        NewEntry.Init(CCombinedGui.CurrentInstance, child);
        return NewEntry;
    }

    /// <summary>
    /// Same cloning steps as for buildings, using the horse template.
    /// </summary>
    static CCombinedHorseListEntry CreateHorseListElement(object _Params)
    {
        GameObject elem = (GameObject)GameObject.Instantiate(ms_TemplateHorseEntry.gameObject, new Vector3(-3000.0f, 0.0f, 0.0f), new Quaternion());
        CDralaviaDebug.Assert(elem != null, "Element from template " + ms_TemplateHorseEntry.gameObject.name + " could not be instantiated.");
        RectTransform child = elem.GetComponent<RectTransform>();

        CCombinedHorseListEntry NewEntry = new CCombinedHorseListEntry();
        NewEntry.Init(CCombinedGui.CurrentInstance, child);
        return NewEntry;
    }

    /// <summary>
    /// Same cloning steps as for buildings, using the char template.
    /// </summary>
    static CCombinedCharListEntry CreateCharListElement(object _Params)
    {
        GameObject elem = (GameObject)GameObject.Instantiate(ms_TemplateCharEntry.gameObject, new Vector3(-3000.0f, 0.0f, 0.0f), new Quaternion());
        CDralaviaDebug.Assert(elem != null, "Element from template " + ms_TemplateCharEntry.gameObject.name + " could not be instantiated.");
        RectTransform child = elem.GetComponent<RectTransform>();

        CCombinedCharListEntry NewEntry = new CCombinedCharListEntry();
        NewEntry.Init(CCombinedGui.CurrentInstance, child);
        return NewEntry;
    }

    /// <summary>
    /// Same cloning steps as for buildings, using the gift header template.
    /// </summary>
    static CCombinedGiftHeaderListEntry CreateGiftHeaderListElement(object _Params)
    {
        GameObject elem = (GameObject)GameObject.Instantiate(ms_TemplateGiftHeaderEntry.gameObject, new Vector3(-3000.0f, 0.0f, 0.0f), new Quaternion());
        CDralaviaDebug.Assert(elem != null, "Element from template " + ms_TemplateGiftHeaderEntry.gameObject.name + " could not be instantiated.");
        RectTransform child = elem.GetComponent<RectTransform>();

        CCombinedGiftHeaderListEntry Entry = new CCombinedGiftHeaderListEntry();
        Entry.Init(CCombinedGui.CurrentInstance, child);
        return Entry;
    }

    /// <summary>
    /// Warms the pools through the normal AddListElement path with 1 gift header, 40 building, 25
    /// horse and 25 char entries. ClearList then returns all 91 entries to their pools. OnActivate
    /// must have run first, since the templates, the scroll content and the scroll rect come from
    /// it.
    /// </summary>
    public void PreloadListInstances()
    {
        int i = 0;
        CCombinedGiftHeaderParam giftParam = new CCombinedGiftHeaderParam(8020);

        CHorseEntryParam horseParam = new CHorseEntryParam();
        CCombinedBuildingListEntryParam BuildingParam = new CCombinedBuildingListEntryParam();
        CCombinedCharListEntryParam charListParam = new CCombinedCharListEntryParam();

        // Each parameter object is prepared once with InitPrecache and reused for every entry of
        // its type in the loops below.
        horseParam.InitPrecache();
        BuildingParam.InitPrecache();
        charListParam.InitPrecache();

        AddListElement<CCombinedGiftHeaderListEntry>(giftParam);
        for (i = 0; i < 40; i++)
            AddListElement<CCombinedBuildingListEntry>(BuildingParam);
        for (i = 0; i < 25; i++)
            AddListElement<CCombinedHorseListEntry>(horseParam);
        for (i = 0; i < 25; i++)
            AddListElement<CCombinedCharListEntry>(charListParam);

        ClearList();
    }

    #endregion

    #region Scrolling
    /// <summary>
    /// Assigned in OnActivate. ClearList and ScrollTo write its vertical normalized position, where
    /// 1 is the top.
    /// </summary>
    UnityEngine.UI.ScrollRect m_scrollRect;
    /// <summary>
    /// World rectangle of the static scissor rect. OnUpdate recomputes it after InitScrollRectSize
    /// marks it dirty, and LayoutList reads its x value for the content size.
    /// </summary>
    Rect m_ClippingWorldRect;
    /// <summary>
    /// Height of the ScrollElements rect, read once in OnActivate after InitScrollRectSize has
    /// resized it. ScrollTo measures content and entry extents against it.
    /// </summary>
    float m_fViewRectHeight = 0.0f;
    RectTransform m_scrollContent;
    RectTransform m_scrollBar;

    CCombinedGuiScissorHelper m_ClippingSetter;
    RectTransform m_StaticScissorRect;

    //The combined Gui can have multi layouts of its content within the linked scroll view
    //The following variables can hold the default layout as well as a seperate one
    RectTransform m_DefaultRect;
    RectTransform m_PartRect;

    public Rect ClippingWorldRect { get { return m_ClippingWorldRect; } }
    #endregion

    /// <summary>
    /// InitScrollRectSize sets this so that the next OnUpdate recomputes the clip rectangle once
    /// and passes it to the scissor helper.
    /// </summary>
    bool m_bScissorDirty = false;

    #region GuiElement Functions
    /// <summary>
    /// Order matters here. The templates are found and hidden, and DefaultRect, PartRect, the
    /// scroll bar and the static scissor rect must exist before InitScrollRectSize reads them. The
    /// view height is read only after that call has resized ScrollElements.
    /// </summary>
    protected override void OnActivate()
    {
        base.OnActivate();

        ms_TemplateBuildingEntry = FindTransform("TemplateBuildingEntry", true);
        ms_TemplateHorseEntry = FindTransform("TemplateHorseEntry", true);
        ms_TemplateCharEntry = FindTransform("TemplateCharEntry", true);
        ms_TemplateGiftHeaderEntry = FindTransform("TemplateGiftHeader", true);

        ms_TemplateBuildingEntry.gameObject.SetActive(false);
        ms_TemplateHorseEntry.gameObject.SetActive(false);
        ms_TemplateCharEntry.gameObject.SetActive(false);
        ms_TemplateGiftHeaderEntry.gameObject.SetActive(false);

        // This rect is searched in the logic's parent rather than in this component's own
        // elements.
        m_StaticScissorRect = FindTransformInLogicsParent("StaticScissorRect", null, true).GetComponent<RectTransform>();
        m_DefaultRect = FindElement<RectTransform>("DefaultRect", true);
        m_PartRect = FindElement<RectTransform>("PartRect", true);
        m_scrollBar = FindElement<RectTransform>("Scrollbar", true);

        InitScrollRectSize();
       
        m_scrollRect = FindElement<UnityEngine.UI.ScrollRect>("ScrollElements", true);
        m_fViewRectHeight = m_scrollRect.GetComponent<RectTransform>().sizeDelta.y;

        m_scrollContent = FindTransform("Content", true);
        m_ClippingSetter = m_scrollRect.GetComponent<CCombinedGuiScissorHelper>();

        m_scrollRect.verticalNormalizedPosition = 1.0f;
    }

    /// <summary>
    /// Switches scroll dragging and scroll bar visibility together, so one is never on without the
    /// other.
    /// </summary>
    public void ActivateScrollRect(bool active)
    {
        m_scrollRect.enabled = active;
        m_scrollBar.gameObject.SetActive(active);
    }

    /// <summary>
    /// Picks the layout by open mode. Building upgrade copies PartRect and uses a scroll bar 1120
    /// high at y -556; every other mode copies DefaultRect with 1384 at -690. The new size is
    /// copied to the static scissor rect, and the clip update waits for the next OnUpdate.
    /// </summary>
    public void InitScrollRectSize()
    {
        RectTransform ScrollElemSizeRect = FindElement<RectTransform>("ScrollElements", true);
        switch (Params.OpenMode)
        {
            case CCombinedGuiParams.EOPENMODE.eOpenBldUpgrade:
                ScrollElemSizeRect.localPosition = m_PartRect.localPosition;
                ScrollElemSizeRect.sizeDelta = m_PartRect.sizeDelta;
                m_scrollBar.sizeDelta = new Vector2(6.0f, 1120.0f);
                m_scrollBar.localPosition = new Vector3(-572.0f, -556.0f, 0.0f);
                break;
            default:
                ScrollElemSizeRect.localPosition = m_DefaultRect.localPosition;
                ScrollElemSizeRect.sizeDelta = m_DefaultRect.sizeDelta;
                m_scrollBar.sizeDelta = new Vector2(6.0f, 1384.0f);
                m_scrollBar.localPosition = new Vector3(-572.0f, -690.0f, 0.0f);
                break;
        }

        m_StaticScissorRect.sizeDelta = ScrollElemSizeRect.sizeDelta;
        m_bScissorDirty = true;
    }

    /// <summary>
    /// The clip rectangle is recomputed only while the dirty flag is set, then the flag is cleared.
    /// </summary>
    public override void OnUpdate()
    {
        base.OnUpdate();

        if (m_bScissorDirty)
        {
            m_ClippingWorldRect = CGuiHelper.GetWorldRect(m_StaticScissorRect);
            m_ClippingSetter.UpdateClipRect();
            m_bScissorDirty = false;
        }
    }


    /// <summary>
    /// Hands all entries back to their pools when the GUI elements are torn down.
    /// </summary>
    protected override void OnDeinitGuiElements()
    {
        base.OnDeinitGuiElements();
        ClearList();
    }

    /// <summary>
    /// Runs the action only on entries whose runtime type is T or derived from it; others are
    /// skipped without notice.
    /// </summary>
    public void ForeachListElement<T>(Action<T> _Action) where T : CCombinedBaseListEntry
    {
        foreach (var elem in m_listElements)
        {
            T entry = elem as T;
            if (entry != null)
                _Action(entry);
        }
    }

    /// <summary>
    /// An index outside 0..Count-1 returns null without logging. An entry of another type logs an
    /// error and also returns null. Example: index 3 in a list of 3 returns null quietly.
    /// </summary>
    public T GetListElement<T>(int _listIdx) where T : CCombinedBaseListEntry
    {
        //Bounds Check
        if (_listIdx < 0 || _listIdx >= m_listElements.Count)
            return null;

        T elem = m_listElements[_listIdx] as T;
        if (elem == null)
            CDralaviaDebug.LogError("WARNING: List Element with Index '"+_listIdx+"' is not of type '"+typeof(T).Name+"'");
        return elem;
    }

    /// <summary>
    /// Returns the first match in list order, or null for an empty list or when no entry is a T.
    /// </summary>
    public T GetFirstElement<T>() where T : CCombinedBaseListEntry
    {
        foreach(var elem in m_listElements)
        {
            T entry = elem as T;
            if (entry != null)
                return entry;
        }
        return null;
    }

    public int ListCount()
    {
        return m_listElements.Count;
    }

    public void ClearSelection()
    {
        foreach (CCombinedBaseListEntry elem in m_listElements)
            elem.SetSelected(false);
    }

    /// <summary>
    /// Entries not held by this list are ignored. Otherwise every entry is deselected and only
    /// _elem stays selected.
    /// </summary>
    public void SetSelected(CCombinedBaseListEntry _elem)
    {
        if (!m_listElements.Contains(_elem))
            return;

        ClearSelection();
        _elem.SetSelected(true);
    }

    /// <summary>
    /// Each entry goes back to the pool of its runtime type. Both lists are then emptied and the
    /// view returns to the top.
    /// </summary>
    public void ClearList()
    {
        foreach (CCombinedBaseListEntry elem in m_listElements)
        {
            if (elem is CCombinedBuildingListEntry)
                ms_PoolBuildingEntries.RePool(elem as CCombinedBuildingListEntry);
            if (elem is CCombinedHorseListEntry)
                ms_PoolHorseEntries.RePool(elem as CCombinedHorseListEntry);
            if (elem is CCombinedCharListEntry)
                ms_PoolCharEntries.RePool(elem as CCombinedCharListEntry);
            if (elem is CCombinedGiftHeaderListEntry)
                ms_PoolGiftHeaderEntries.RePool(elem as CCombinedGiftHeaderListEntry);
        }

        m_listElements.Clear();
        m_listObjectRoots.Clear();
        m_scrollRect.verticalNormalizedPosition = 1.0f;
    }

    /// <summary>
    /// The pools are static, so this affects every instance of the component.
    /// </summary>
    public static void ClearStaticData()
    {
        ms_PoolBuildingEntries.ClearPool();
        ms_PoolHorseEntries.ClearPool();
        ms_PoolCharEntries.ClearPool();
        ms_PoolGiftHeaderEntries.ClearPool();
    }

    /// <summary>
    /// Dispatches on the exact type of T, and only the four concrete entry types are accepted. Any
    /// other T, including the base entry type, throws "Invalid Type given". A null from the pool
    /// throws too, and _Params goes unchanged to GetOrCreate.
    /// </summary>
    public CCombinedBaseListEntry AddListElement<T>(object _Params) where T : CCombinedBaseListEntry
    {
        if (typeof(T).Equals(typeof(CCombinedBuildingListEntry)))
        {
            CCombinedBuildingListEntry Elem = ms_PoolBuildingEntries.GetOrCreate(_Params);
            if (Elem == null)
                throw new GameConfigException("Cant Create Building List Entry");
            AddElement(Elem);
            return Elem;
        }
        if (typeof(T).Equals(typeof(CCombinedHorseListEntry)))
        {
            CCombinedHorseListEntry Elem = ms_PoolHorseEntries.GetOrCreate(_Params);
            if (Elem == null)
                throw new GameConfigException("Cant Create Horse List Entry");
            AddElement(Elem);
            return Elem;
        }
        if (typeof(T).Equals(typeof(CCombinedCharListEntry)))
        {
            CCombinedCharListEntry Elem = ms_PoolCharEntries.GetOrCreate(_Params);
            if (Elem == null)
                throw new GameConfigException("Cant Create Char List Entry");
            AddElement(Elem);
            return Elem;
        }
        if (typeof(T).Equals(typeof(CCombinedGiftHeaderListEntry)))
        {
            CCombinedGiftHeaderListEntry Elem = ms_PoolGiftHeaderEntries.GetOrCreate(_Params);
            if (Elem == null)
                throw new GameConfigException("Cant Create GiftHeader Entry");
            AddElement(Elem);
            return Elem;
        }

        throw new GameConfigException("Invalid Type given");
    }

    /// <summary>
    /// The entry is reparented under the content without keeping its world position, then set to
    /// unit scale and local origin. It is registered as a GUI component with its buttons, recorded
    /// in both lists and activated. Its final position is set only by LayoutList.
    /// </summary>
    void AddElement(CCombinedBaseListEntry _elem)
    {
        if (_elem == null)
            return;

        _elem.Parent = this;

        _elem.RootElement.SetParent(m_scrollContent, false);
        _elem.RootElement.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        _elem.RootElement.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

        GuiLogic.AddGuiComponent(_elem);
        _elem.DoRegisterButtons();

        m_listElements.Add(_elem);
        m_listObjectRoots.Add(_elem.RootElement.gameObject);
        _elem.Active = true;
    }

    /// <summary>
    /// Activates each entry and places it at the running offset; the next one starts its height
    /// minus one lower, so neighbours overlap by one unit. Example: heights 100 and 80 put the
    /// entries at 0 and -99, and elemHeight ends at -178, giving a content height of 178. An empty
    /// list gives 0.
    /// </summary>
    public void LayoutList()
    {
        float elemHeight = 0.0f;
        for(int i = 0; i < m_listElements.Count; ++i)
        {
            m_listElements[i].RootElement.gameObject.SetActive(true);
            m_listElements[i].AdjustTransform(new Vector3(0.0f, elemHeight, 0.0f));
            elemHeight -= (m_listElements[i].GetElementHeight() - 1.0f);
        }

        //We need to adapt our Scrollabel Content Object to begin at its anchor point with
        //the first element. As we are layouting downwards, set its length to the summed up
        //hight of every element.
        m_scrollContent.sizeDelta = new Vector2(m_ClippingWorldRect.x, -elemHeight);
    }

    /// <summary>
    /// Null scrolls to the top, and an entry not in this list changes nothing. The content height
    /// comes from the content rect, so LayoutList should have run first.
    /// </summary>
    public void ScrollTo(CCombinedBaseListEntry _elem)
    {
        if (_elem == null)
        {
            m_scrollRect.verticalNormalizedPosition = 1.0f;
            return;
        }

        if (!m_listElements.Contains(_elem))
            return;

        float fContentHeight = m_scrollContent.GetComponent<RectTransform>().rect.height;
        float fMissingLength = fContentHeight - m_fViewRectHeight;
        
        if (fMissingLength <= 0.0f)
            return;   //The whole content is visible, no need to do anything

        // LayoutList places entries at zero or negative y, so negating gives the distance from the
        // top.
        float fEntryOffset   = -_elem.RootElement.transform.localPosition.y;
        if (fEntryOffset + _elem.GetElementHeight() < m_fViewRectHeight)
        {
            //The element itself is visible, no need to do anything
            m_scrollRect.verticalNormalizedPosition = 1.0f;
        }
        else
        {
            // Scroll distance needed for the entry's bottom edge plus 10 units to reach the view's
            // bottom. Example: content 2000, view 1384, entry at 1500 with height 100 gives
            // 1500-1384+100+10 = 226 of 616, so the position is 1-226/616 ≈ 0.633.
            float fAdapedNormalizedPos = fEntryOffset - m_fViewRectHeight + _elem.GetElementHeight() + 10.0f;
            float NormalizedOffset = 1.0f - fAdapedNormalizedPos / fMissingLength;
            // Entries near the end need more than the missing length, so the result is clamped to
            // 0, the bottom. In this branch the distance is at least 10, so the value never
            // reaches 1.
            if (NormalizedOffset < 0.0f)
                NormalizedOffset = 0.0f;
            m_scrollRect.verticalNormalizedPosition = NormalizedOffset;
        }
    }

    #endregion //GuiElement Functions

}//End of CCombinedGuiListComponent

/// <summary>
/// Decides how the combined GUI opens. Each InitOpen method sets the mode plus its own fields and
/// leaves fields from an earlier Init call as they were.
/// </summary>
public class CCombinedGuiParams : CLogicParams
{
    #region Params

    /// <summary>
    /// eOpenTest is -1, so the following members count up from 0.
    /// </summary>
    public enum EOPENMODE { eOpenTest = -1, eOpenBldShop, eOpenBldUpgrade, eOpenHorseShop, eOpenHorseMove, eOpenReception, eOpenPersonalShop, eOpenInitialPreload };
    EOPENMODE m_eMode = EOPENMODE.eOpenTest;
    CEntityStationary m_Station = null;
    /// <summary>
    /// -1 means no building is marked. RequiredQLLvl uses the same -1 for no level, and
    /// ClearRequiredQLvl restores it.
    /// </summary>
    int m_iMarkBuildingId = -1;
    int m_iRequiredQLLvl = -1;
    bool m_bQuicklinkMarkPony = false;
    CAssignHorseParam m_AssignHorseParam = null;

    public EOPENMODE OpenMode { get { return m_eMode; } }
    public CEntityStationary Stationary { get { return m_Station; } }
    public int MarkBuildingId { get { return m_iMarkBuildingId; } }
    public int RequiredQLLvl { get { return m_iRequiredQLLvl; } }
    public bool MarkPony { get { return m_bQuicklinkMarkPony; } }
    public CAssignHorseParam AssignHorseParam { get { return m_AssignHorseParam; } }

    public void ClearRequiredQLvl() { m_iRequiredQLLvl = -1; }
    public void ClearMarkPony()     { m_bQuicklinkMarkPony = false; }

    public void InitOpenBuildingShop(int _iMarkBuildingId)
    {
        m_eMode = EOPENMODE.eOpenBldShop;
        m_iMarkBuildingId = _iMarkBuildingId;
    }

    /// <summary>
    /// Mode, station and level are stored before the null check. A null station therefore throws
    /// with the upgrade mode already set.
    /// </summary>
    public void InitOpenBuildingUpgradeShop(CEntityStationary _station, int _iRequiredQLLvl)
    {
        m_eMode = EOPENMODE.eOpenBldUpgrade;
        m_Station = _station;
        m_iRequiredQLLvl = _iRequiredQLLvl;

        if (_station == null)
            throw new GameConfigException("Given Station is null in InitOpenBuildingUpgradeShop");
    }

    public void InitOpenHorseShop(bool _bMarkPony)
    {
        m_eMode = EOPENMODE.eOpenHorseShop;
        m_bQuicklinkMarkPony = _bMarkPony;
    }

    /// <summary>
    /// As with the upgrade shop, mode and parameter are stored before the null check throws.
    /// </summary>
    public void InitOpenHorseMove(CAssignHorseParam _assignHorseParam)
    {
        m_eMode = EOPENMODE.eOpenHorseMove;
        m_AssignHorseParam = _assignHorseParam;

        if (_assignHorseParam == null)
            throw new GameConfigException("Cat Open HorseMove while AssignHorseParam is NULL!!!");
    }

    public void InitOpenReception()
    {
        m_eMode = EOPENMODE.eOpenReception;
    }

    public void InitOpenPersonalShop()
    {
        m_eMode = EOPENMODE.eOpenPersonalShop;
    }

    public void InitOpenInitialPreload()
    {
        m_eMode = EOPENMODE.eOpenInitialPreload;
    }

    #endregion
}
