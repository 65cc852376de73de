/// <summary>
/// Shows the factory's product stock: a used/total slot count, one row with a count for each
/// product type held, and a buy-stock button while a product slot can be bought. UpdateGuiState
/// rebuilds all of this from the factory's slot manager. It runs at init, when the factory reports
/// a claimed product producer, and after a slot purchase finishes. The buy button is handled in
/// OnUGuiButtonReleased by its object name, not through an onClick listener. A quick link with
/// STOCK_FULL_MUST_BUY makes that button the quick-link target.
/// </summary>
public class CGuiProductStockComponent : CGuiLogicComponent
{

    private UnityEngine.UI.Text m_txtStock;
    private UnityEngine.UI.Button m_btnBuyStock;
    private UnityEngine.RectTransform m_lockedIcon;
    private UnityEngine.RectTransform m_itemsContainer;
    private UnityEngine.GameObject m_stockItemTemplate;
    /// <summary>
    /// Rows created by the last UpdateGuiState; the next call destroys them before it builds new
    /// ones.
    /// </summary>
    private System.Collections.Generic.List<UnityEngine.RectTransform> m_stockItemList = new System.Collections.Generic.List<UnityEngine.RectTransform>();


    //---------------------------------------------------
    public CGuiProductStockComponent()
    {

    }

    //---------------------------------------------------
    private CBuildingInfoComponentProduction ParentComponent
    {
        // This is null if the parent is of another type, and every method here dereferences it
        // without a check.
        get { return Parent as CBuildingInfoComponentProduction; }
    }

    //---------------------------------------------------
    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        m_btnBuyStock = this.FindElement<UnityEngine.UI.Button>("Btn_BuyStock");
        m_lockedIcon = FindTransform("LockedIcon");
        m_txtStock = this.FindElement<UnityEngine.UI.Text>("TxtStock");

        m_itemsContainer = FindTransform("ItemsContainer");
        m_stockItemTemplate = FindTransform("ItemElement").gameObject;
        // Hidden so that the template itself never shows as a stock row.
        m_stockItemTemplate.SetActive(false);

        // Removed again in OnDeinitGuiElements before the base deinit runs.
        ParentComponent.FactoryBuilding.m_OnProducerClaimed += OnFactoryBuildingProducerClaimed;

        CBuildingInfoMenu bMenu = GuiLogic as CBuildingInfoMenu;
        // Unlike the production panels, this checks only that a product id above 0 is set, not
        // which product it is; marking the request RESOLVED keeps it from applying again.
        if (bMenu != null
         && bMenu.QuickLinkProductInfo.internalProductId > 0 
         && bMenu.QuickLinkProductInfo.toResolve == CEntityBuildingFactory.CAN_PRODUCE_RESULT.STOCK_FULL_MUST_BUY)
        {
            CQuickLinkHandler.Instance.InitTarget(m_btnBuyStock);
            CQuickLinkHandler.Instance.SetAutoHide(true);
            bMenu.QuickLinkProductInfo.toResolve = CEntityBuildingFactory.CAN_PRODUCE_RESULT.RESOLVED;
        }

        UpdateGuiState();
    }

    //---------------------------------------------------
    protected override void OnDeinitGuiElements()
    {
        ParentComponent.FactoryBuilding.m_OnProducerClaimed -= OnFactoryBuildingProducerClaimed;
        base.OnDeinitGuiElements();
    }

    //---------------------------------------------------
    private void OnFactoryBuildingProducerClaimed(CRProducerBase _producer)
    {
        // Claims from other kinds of producers leave the stock display unchanged.
        if (_producer is CBuildingResourceProductProducer)
        {
            UpdateGuiState();
        }
    }

    //---------------------------------------------------
    private void UpdateGuiState()
    {
        CSlotManager slotManager = ParentComponent.FactoryBuilding.GetSlotManager();

        // Product-Slot controls
        System.Collections.Generic.List<CSlotBase> buyableSlots = slotManager.GetSlotsBuyable(CRTypes.ESlotType.PRODUCT);

        // if we have buyable slots
        m_btnBuyStock.gameObject.SetActive((buyableSlots.Count > 0));

        // update is always able to create product, "locked" just not populated yet
        m_lockedIcon.gameObject.SetActive(false);


        // Example: 3 used and 2 free slots show as "3/5".
        int iUsed = slotManager.GetNumUsedSlots(CRTypes.ESlotType.PRODUCT);
        int iFree = slotManager.GetNumFreeSlots(CRTypes.ESlotType.PRODUCT);
        m_txtStock.text = iUsed.ToString() + "/" + (iUsed + iFree).ToString();


        // render items


        //count the items per product
        ClearStockItemList();

        // Every PRODUCT slot is cast to CSlotProduct, so the manager must return only that type
        // for this slot type. Unused slots are skipped, and used ones are counted per product
        // resource type. Example: slots holding A, A and B plus one empty slot give A→2 and B→1.
        System.Collections.Generic.List<CSlotBase> slots = slotManager.GetSlots(CRTypes.ESlotType.PRODUCT);
        System.Collections.Generic.Dictionary<CRTypes.EResourceType, int> dictDataset = new System.Collections.Generic.Dictionary<CRTypes.EResourceType, int>();

        for (int i = 0; i < slots.Count; ++i)
        {
            CSlotProduct prodSlot = (CSlotProduct)slots[i];
            if (!prodSlot.IsUsed)
            {
                continue;
            }

            if (dictDataset.ContainsKey(prodSlot.Product))
            {
                dictDataset[prodSlot.Product]++;
            }
            else
            {
                dictDataset[prodSlot.Product] = 1;
            }
        }

        // Rows stack downward by the template's height: row 0 at y 0, row 1 at -h, row 2 at -2h.
        // Their order follows the dictionary's enumeration.
        float fItemHeight = m_stockItemTemplate.GetComponent<UnityEngine.RectTransform>().sizeDelta.y;

        //instantiate all
        int iRow = 0;
        foreach (var kvp in dictDataset)
        {
            CTexNameLocaInfo info = ParentComponent.FactoryBuilding.GetProductInfoByProductType(kvp.Key);

            UnityEngine.RectTransform itemTransform = CreateStockItemFromTemplate(info, kvp.Value);
            // The clone copies the template's inactive state, so it has to be activated here.
            itemTransform.gameObject.SetActive(true);

            m_stockItemList.Add(itemTransform);
            itemTransform.SetParent(m_itemsContainer, false);

            itemTransform.localScale = new UnityEngine.Vector3(1, 1, 1);
            itemTransform.localPosition = new UnityEngine.Vector3(0, iRow * -fItemHeight,  0);
            iRow++;
        }

    }

    //---------------------------------------------------
    private void ClearStockItemList()
    {
        foreach (UnityEngine.RectTransform itemStock in m_stockItemList)
        {
            // Detached first because Destroy only takes effect at the end of the frame.
            itemStock.SetParent(null);
            UnityEngine.Object.Destroy(itemStock.gameObject);
        }
        m_stockItemList.Clear();
    }

    //---------------------------------------------------
    private UnityEngine.RectTransform CreateStockItemFromTemplate(CTexNameLocaInfo _info, int _amount)
    {
        // The clone spawns at x -3000, out of view, and the caller then places it.
        UnityEngine.GameObject clonedObject = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(m_stockItemTemplate,
                                                                 new UnityEngine.Vector3(-3000.0f, 0.0f, 0.0f),
                                                                 new UnityEngine.Quaternion());
        CDralaviaDebug.Assert(clonedObject != null, "StockItem from template " + m_stockItemTemplate.name + " could not be instantiated.");

        UnityEngine.RectTransform rectTransform = clonedObject.GetComponent<UnityEngine.RectTransform>();
        CDralaviaDebug.Assert(rectTransform != null, "StockItem needs a RectTransform");

        UnityEngine.UI.Text txt = CUnityUtils.FindScript<UnityEngine.UI.Text>(clonedObject, "TxtItem");
        // The count is shown with an "x" prefix, for example "x2".
        txt.text = "x" + _amount.ToString();

        UnityEngine.UI.Image img = CUnityUtils.FindScript<UnityEngine.UI.Image>(clonedObject, "icon_Item");
        img.sprite = CWishSpriteInfo.Instance.GetSpriteByName(_info.iconName);
        return rectTransform;
    }

    //---------------------------------------------------
    public override void OnUGuiButtonReleased(UnityEngine.UI.Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);

        // The button is matched by its GameObject name, so renaming it in the prefab stops
        // purchases.
        if (_Button.name == "Btn_BuyStock")
        {
            OnBuyStockButtonClicked();
        }
    }

    //---------------------------------------------------
    private void OnBuyStockButtonClicked()
    {
        CSlotManager slotManager = ParentComponent.FactoryBuilding.GetSlotManager();
        System.Collections.Generic.List<CSlotBase> buyableSlots = slotManager.GetSlotsBuyable(CRTypes.ESlotType.PRODUCT);

        // if we have buyable slots
        if (buyableSlots.Count > 0)
        {
            // Only the first buyable slot is bought, one per click.
            CSlotBase slot = buyableSlots[0];
            slotManager.TryBuySlot(slot.UID, OnTryBuySlotFinished);
        }
    }

    //---------------------------------------------------
    /// <summary>
    /// Lets us know we've finished purchasing a slot.
    /// </summary>
    /// <param name="_success">Was the purchase successful?</param>
    private void OnTryBuySlotFinished(bool _success)
    {
        // The display is rebuilt whether the purchase succeeded or not.
        UpdateStock();
    }
    
    //---------------------------------------------------
    public void UpdateStock()
    {
        // A public entry point that rebuilds the whole stock display from the slot manager.
        UpdateGuiState();
    }

    //---------------------------------------------------
    public UnityEngine.UI.Button GetBuyStockButton()
    {
        return m_btnBuyStock;
    }
}
