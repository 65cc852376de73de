/// <summary>
/// Horizontally scrolling list of production entries for one producer slot.
/// </summary>
public class CGuiProductProductionSelector : CGuiLogicComponent
{
    /// <summary>
    /// The entry that the list scrolls to on each relayout. A ready panel answering a quick link
    /// sets it, and either arrow button clears it.
    /// </summary>
    private CGuiProductProductionEntry m_QuicklinkScrollDestEntry = null;
    /// <summary>
    /// The producer and slot come from the constructor; init subscribes to their change events, and
    /// deinit removes those subscriptions.
    /// </summary>
    public CBuildingResourceProductProducer Producer;
    public CSlotBase Slot;

    /// <summary>
    /// The hidden template that every entry is cloned from. Its width sets the horizontal spacing,
    /// and its local y and z are reused for every entry.
    /// </summary>
    private UnityEngine.GameObject m_productionTemplate;
    private UnityEngine.UI.ScrollRect m_scrollList;
    private UnityEngine.RectTransform m_scrollContent;
    private UnityEngine.UI.Button m_BtnArrowLeft;
    private UnityEngine.UI.Button m_BtnArrowRight;
    /// <summary>
    /// Entries in display order; the list index sets each entry's x position and its scroll
    /// position.
    /// </summary>
    private System.Collections.Generic.List<CGuiProductProductionEntry> m_entries = new System.Collections.Generic.List<CGuiProductProductionEntry>();

    //---------------------------------------------------
    public CGuiProductProductionSelector(CBuildingResourceProductProducer _producer, CSlotBase _slot)
    {
        Producer = _producer;
        Slot = _slot;
    }

    //---------------------------------------------------
    public CBuildingInfoComponentProduction ParentComponent
    {
        // This is null if the parent is of another type, and the methods below dereference it
        // without a check.
        get { return Parent as CBuildingInfoComponentProduction; }
    }

    //---------------------------------------------------
    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        m_BtnArrowLeft = this.FindElement<UnityEngine.UI.Button>("Btn_Arrow_Left");
        m_BtnArrowLeft.onClick.AddListener(OnArrowLeftClicked);

        m_BtnArrowRight = this.FindElement<UnityEngine.UI.Button>("Btn_Arrow_Right");
        m_BtnArrowRight.onClick.AddListener(OnArrowRightClicked);

        m_scrollList = RootElement.GetComponent<UnityEngine.UI.ScrollRect>();
        CDralaviaDebug.Assert(m_scrollList != null, "ScrollRect component missing.");
        // A sensitivity of 0 turns off scroll-wheel input, so the list moves only by dragging, by
        // the arrow buttons and by ScrollTo.
        m_scrollList.scrollSensitivity = 0;
        m_scrollList.onValueChanged.AddListener(OnScrollListValueChanged);
        m_scrollContent = FindTransform("Content");

        m_productionTemplate = FindTransform("ScrollEntry").gameObject;
        // Deactivated so that the template itself never appears as an entry.
        m_productionTemplate.SetActive(false);

        // Both events rebuild the entries. They must be removed again in OnDeinitGuiElements,
        // which is done there.
        Producer.delegateStateChanged += OnProducerStateChanged;
        Slot.DataChanged += OnSlotDataChanged;

        ReConfigureEntries();
    }

    //---------------------------------------------------
    protected override void OnDeinitGuiElements()
    {
        base.OnDeinitGuiElements();

        Producer.delegateStateChanged -= OnProducerStateChanged;
        Slot.DataChanged -= OnSlotDataChanged;
    }

    //---------------------------------------------------
    private void OnProducerStateChanged(CRProducerBase _producer)
    {
        ReConfigureEntries();
        // After a rebuild the entry count can change, for example from one entry per product while
        // READY to a single RUNNING entry, so the parent lays out its producers again.
        ParentComponent.LayoutProducers(false);
    }

    //---------------------------------------------------
    private void OnSlotDataChanged()
    {
        ReConfigureEntries();
        ParentComponent.LayoutProducers(false);
    }

    //---------------------------------------------------
    private void ReConfigureEntries()
    {
        // Entries are always rebuilt from scratch. A slot that is neither bought nor buyable gets
        // one LOCKED entry, and an unbought but buyable slot gets one BUY entry, both with product
        // id -1. For a bought slot, the producer state decides the entries.
        ClearEntries();
        if (!Slot.Bought && !Slot.IsBuyable)
        {
            CreateAndAddProductionEntry(EGuiProductProductionState.LOCKED, -1);
        }
        else
        if (!Slot.Bought)
        {
            CreateAndAddProductionEntry(EGuiProductProductionState.BUY, -1);
        }
        else
        { 
            switch (Producer.State)
            {
                case CRProducerBase.EState.READY:
                    // In READY each of the factory's products gets one entry, in product index
                    // order. Example, with player level 5 and building level 2: a wish with
                    // m_Level 3 and m_BuildingLevel 2 is READY; one with m_BuildingLevel 4 is
                    // LOCKED_BUILDING_LEVEL; one with m_Level 7 is LOCKED_LEVEL whatever its
                    // building level.
                    SEntityWishes wishes = ParentComponent.FactoryBuilding.DescriptionContainer.Description.WishDefinition;
                    int iNumProducts = ParentComponent.FactoryBuilding.GetNumProducts();
                    for (int i = 0; i < iNumProducts; ++i)
                    {
                        SEntityWishes.SProductWishData productWish = wishes.m_ProductWishes[i];
                        if (productWish.m_Level <= CPlayerManager.Instance.Level)
                        {
                            // The building level is derived from the prestige of the building's
                            // parts through the XP table of the level table. It is the same for
                            // every product but is recomputed on each pass of the loop.
                            int iBuildingPrestigeNeeded = ParentComponent.building.GetBuildingPrestige(ParentComponent.building.BuildingParts);
                            int iBuildingLevel = CStaticDataManager.Instance.GetBuildingLevelTable().GetLevelByXP(iBuildingPrestigeNeeded);

                            if(productWish.m_BuildingLevel <= iBuildingLevel)
                            {
                                // add one production 
                                CreateAndAddProductionEntry(EGuiProductProductionState.READY, i);
                            }
                            else //Productwish is higher than buildings level
                            {
                                //Just display a text saying you need higher building level for this product
                                CreateAndAddProductionEntry(EGuiProductProductionState.LOCKED_BUILDING_LEVEL, i);
                            }
                        }
                        else
                        {
                            // add one locked production 
                            CreateAndAddProductionEntry(EGuiProductProductionState.LOCKED_LEVEL, i);
                        }
                    }
                    break;

                case CRProducerBase.EState.RUNNING:
                    // RUNNING and FINISHED show only the product being produced, identified by the
                    // producer's ProductionDataset.
                    CreateAndAddProductionEntry(EGuiProductProductionState.RUNNING, Producer.ProductionDataset);
                    break;

                case CRProducerBase.EState.FINISHED:
                    CreateAndAddProductionEntry(EGuiProductProductionState.CLAIMABLE, Producer.ProductionDataset);
                    break;

                default:
                    // Any other producer state throws, so a new state needs its own case here.
                    throw new HarborMaster.GameLogicException( "Producer in unhandled state: " + Producer.State);
            }
        }

        // Places the new entries, resizes the content and reapplies any pending quick-link scroll.
        ReLayout();
    }

    //---------------------------------------------------
    public void ClearEntries()
    {
        // Each entry is removed from the GUI logic before its object is destroyed. Unity's Destroy
        // takes effect at the end of the frame, so detaching the object first removes it from the
        // content at once.
        foreach (CGuiProductProductionEntry entry in m_entries)
        {
            ParentComponent.GuiLogic.RemoveGuiComponent(entry);
            entry.RootElement.SetParent(null);
            UnityEngine.Object.Destroy(entry.RootElement.gameObject);
        }
        m_entries.Clear();
    }

    //---------------------------------------------------
    private void CreateAndAddProductionEntry(EGuiProductProductionState _state, int _internalProductId)
    {
        // The clone spawns at x -3000, out of view, until ReLayout places it.
        UnityEngine.GameObject clonedObject = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(m_productionTemplate,
                                                                                         new UnityEngine.Vector3(-3000.0f, 0.0f, 0.0f),
                                                                                         new UnityEngine.Quaternion());
        CDralaviaDebug.Assert(clonedObject != null, "Element from template " + m_productionTemplate.name + " could not be instantiated.");

        CGuiProductProductionEntry newEntry = new CGuiProductProductionEntry(_internalProductId, Slot, Producer);
        newEntry.Init(ParentComponent.GuiLogic, clonedObject.GetComponent<UnityEngine.RectTransform>());
        newEntry.Parent = this;
        // The GuiState is set after Init, from the state that ReConfigureEntries chose.
        newEntry.GuiState = (int)_state;

        AddEntry(newEntry);
    }

    //---------------------------------------------------
    private void AddEntry(CGuiProductProductionEntry _entry)
    {
        m_entries.Add(_entry);
        // Passing false keeps the clone's local values instead of its world position; ReLayout
        // then sets the local position and scale explicitly.
        _entry.RootElement.SetParent(m_scrollContent.transform, false);
        ParentComponent.GuiLogic.AddGuiComponent(_entry);
    }

    //---------------------------------------------------
    /// <summary>
    /// Performs layouting of productions.
    /// </summary>
    public void ReLayout()
    {
        float fEntryWidth;
        // Entries sit side by side at the template's width. Example: with a width of 300, three
        // entries are at x 0, 300 and 600, and the content becomes 900 wide.
        UnityEngine.Vector2 vEntrySize = m_productionTemplate.GetComponent<UnityEngine.RectTransform>().sizeDelta;
        fEntryWidth = vEntrySize.x;

        for (int i = 0; i < m_entries.Count; i++)
        {
            CGuiProductProductionEntry entry = m_entries[i];

            entry.RootElement.localScale = new UnityEngine.Vector3(1, 1, 1);
            entry.RootElement.localPosition = new UnityEngine.Vector3(i * fEntryWidth, m_productionTemplate.transform.localPosition.y, m_productionTemplate.transform.localPosition.z);
        }

        // Set the scroll window size
        {
            float fWindowWidth = m_entries.Count * fEntryWidth;
            m_scrollContent.sizeDelta = new UnityEngine.Vector2(fWindowWidth, m_scrollContent.sizeDelta.y);

            // Update Dragsnapper
            CCMonoBehaviour.CDragSnapper dragSnap = m_scrollList.GetComponent<CCMonoBehaviour.CDragSnapper>();
            // The drag snapper's item count is kept equal to the number of entries, so that
            // snapping lands on whole entries.
            dragSnap.itemCount = m_entries.Count;

            // Does nothing when no destination is set or there is at most one entry.
            ScrollTo(m_QuicklinkScrollDestEntry);
            UpdateArrowVisibility();
        }
    }

    //---------------------------------------------------
    private void OnArrowLeftClicked()
    {
        if (m_scrollList.horizontalNormalizedPosition > 0)
        {
            // Each click moves by one entry. The normalized step is 1/(count-1), so with 5 entries
            // a step is 0.25, and the result is clamped at 0. The arrows are only visible with
            // more than one entry.
            m_scrollList.horizontalNormalizedPosition = UnityEngine.Mathf.Max(m_scrollList.horizontalNormalizedPosition-(1.0f/(m_entries.Count-1)), 0);
        }

        if (m_QuicklinkScrollDestEntry != null)
        {
            // Scrolling by hand cancels the quick-link destination and its highlighted target, so
            // the next relayout does not jump back.
            m_QuicklinkScrollDestEntry = null; // clear scroll destination                                
            CQuickLinkHandler.Instance.ClearTarget();
           
        }
    }

    //---------------------------------------------------
    private void OnArrowRightClicked()
    {
        if (m_scrollList.horizontalNormalizedPosition < 1)
        {
            // The mirror of the left arrow: it steps by 1/(count-1) toward 1 and clamps there.
            m_scrollList.horizontalNormalizedPosition = UnityEngine.Mathf.Min(m_scrollList.horizontalNormalizedPosition+(1.0f/(m_entries.Count-1)), 1);
        }

        if (m_QuicklinkScrollDestEntry != null)
        {
            m_QuicklinkScrollDestEntry = null;              
            CQuickLinkHandler.Instance.ClearTarget();
           
        }
    }

    //---------------------------------------------------
    public void SetQuickLinkScrollingDestination(CGuiProductProductionEntry _entry)
    {
        m_QuicklinkScrollDestEntry = _entry;
        CCMonoBehaviour.CDragSnapper dragSnap = m_scrollList.GetComponent<CCMonoBehaviour.CDragSnapper>();
        // The snapper also clears the quick link once the user starts dragging.
        dragSnap.bClearQuickLinkOnDragStart = true;
    }

    //---------------------------------------------------
    /// <summary>
    /// Scrolls the list to the given entry.
    /// </summary>
    private void ScrollTo(CGuiProductProductionEntry _entry)
    {
        // With one entry or none there is no scroll range, and a null entry means there is no
        // destination.
        if (m_entries.Count <= 1 || _entry == null) return;

        int iEntryIndex = 0;
        // The loop does not break. An entry that is not found leaves the index at 0, which scrolls
        // to the start.
        for (int i = 0; i < m_entries.Count; ++i)
        {
            if (m_entries[i] == _entry)
            {
                iEntryIndex = i;
            }
        }

        // Example: with 4 entries and index 2, the step is 1/3 and the position is about 0.667.
        float fStep = 1.0f/(m_entries.Count - 1);
        m_scrollList.horizontalNormalizedPosition = UnityEngine.Mathf.Clamp(iEntryIndex * fStep,0,1);
    }

    //---------------------------------------------------
    private void OnScrollListValueChanged(UnityEngine.Vector2 _value)
    {
        UpdateArrowVisibility();
    }

    //---------------------------------------------------
    private void UpdateArrowVisibility()
    {
        // The small margins absorb float rounding at either end. With a single entry, both arrows
        // are hidden.
        m_BtnArrowLeft.gameObject.SetActive(m_entries.Count > 1 && m_scrollList.horizontalNormalizedPosition > 0.0001f);
        m_BtnArrowRight.gameObject.SetActive(m_entries.Count > 1 && m_scrollList.horizontalNormalizedPosition < 0.9999f);
    }
}
