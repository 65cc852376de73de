/// <summary>
/// Shows a product that can be started now: its icon, its name, the input resources with the
/// production time, and a start button. Costs and duration both depend on the factory building's
/// current level. If the building info menu was opened through a quick link for this product with a
/// SUCCESS result, the start button becomes the quick-link target and the selector scrolls to this
/// entry. A click tries to start production, falls back to buying a product slot when none is free,
/// and shows any failure as in-game error text.
/// </summary>
public class CGuiProductProductionPanelReady : CGuiProductProductionPanelBase
{
    public CGuiProductProductionPanelReady()
    {

    }

    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        // Needed resources
        int iLevel = ParentEntry.ParentSelector.ParentComponent.FactoryBuilding.Level;
        // The factor for the building's current level scales the production time that is appended
        // to the cost list below.
        float timeFactor = CStaticDataManager.Instance.GetBuildingLevelTable().GetProductionTimeFactor(iLevel);

        CResourceTable resTable;
        // Builds the cost rows for the current level from the product's save-in table; each row
        // becomes one icon in CostList.
        resTable = ParentEntry.Producer.GetSaveInTable(ParentEntry.InternalProductId).GenerateResourceTable(iLevel);

        CResourceTable resTableDisplay = ParentEntry.Producer.GetSaveOutTable(ParentEntry.InternalProductId);


        //generate descriptions

        CTexNameLocaInfo info = ParentEntry.ParentSelector.ParentComponent.FactoryBuilding.GetProductInfo(ParentEntry.InternalProductId);

        UnityEngine.UI.Image image = this.FindElement<UnityEngine.UI.Image>("img_product");
        image.sprite = CWishSpriteInfo.Instance.GetSpriteByName(info.iconName);


        UnityEngine.UI.Text txt = this.FindElement<UnityEngine.UI.Text>("txt_BLDNAME");
        txt.text = CDralaviaLocaManager.GetInstance().Get(info.locaId);

        UnityEngine.RectTransform rect = FindTransform("Icon_NEW");
        rect.gameObject.SetActive(false);

        CCMonoBehaviour.CGuiResourceList list = this.FindElement<CCMonoBehaviour.CGuiResourceList>("CostList");
        list.Init();
        for (int i = 0; i < resTable.GetNumRows(); ++i)
        {
            list.AddResourceIcon(resTable.GetRow(i));
        }

        // The time is added last, after all resource rows, as its own TIME icon whose text comes
        // from CalcProductionTimeSpan with the level's factor.
        list.AddResourceIcon(new CRTypes.SResourceInfo(CRTypes.EResourceType.TIME), ParentEntry.Producer.CalcProductionTimeSpan(timeFactor, ParentEntry.InternalProductId).GetTimeString());

        UnityEngine.UI.Button btnProduction = this.FindElement<UnityEngine.UI.Button>("btn_production");
        btnProduction.onClick.AddListener(OnProductionStartButtonClicked);

        CBuildingInfoMenu bMenu = GuiLogic as CBuildingInfoMenu;
        if (bMenu != null
         && bMenu.QuickLinkProductInfo.internalProductId == ParentEntry.InternalProductId
         && bMenu.QuickLinkProductInfo.toResolve == CEntityBuildingFactory.CAN_PRODUCE_RESULT.SUCCESS)
        {
            CQuickLinkHandler.Instance.InitTarget(btnProduction);
            CQuickLinkHandler.Instance.SetAutoHide(true);
            // Marking the request RESOLVED stops the same quick link from being applied again on a
            // later init.
            bMenu.QuickLinkProductInfo.toResolve = CEntityBuildingFactory.CAN_PRODUCE_RESULT.RESOLVED;
            ParentEntry.ParentSelector.SetQuickLinkScrollingDestination(ParentEntry);
        }
    }

    protected override void OnDeinitGuiElements()
    {
        base.OnDeinitGuiElements();
    }


    private void OnProductionStartButtonClicked()
    {
        CQuickLinkHandler.Instance.ClearTarget();
        CEntityBuildingFactory factory = ParentEntry.ParentSelector.ParentComponent.FactoryBuilding;
        CIngameError resStartProd = factory.TryStartProduction(ParentEntry.InternalProductId, ParentEntry.Producer);

        // On NO_FREE_SLOT the result is replaced by the slot check. If a slot can be bought, the
        // purchase starts and no error is shown. Otherwise the error shown below is the one from
        // the slot check, not the original start failure.
        if (resStartProd.IsError(EIngameError.NO_FREE_SLOT))
        {
            CIngameError resSlotBuy = factory.GetSlotManager().CheckHasBuyableSlot(CRTypes.ESlotType.PRODUCT);
            if (resSlotBuy.IsSuccessed)
            {   // we can buy another slot
                factory.TryBuySlotByType(CRTypes.ESlotType.PRODUCT, TryBuySlotResult);
            }
            resStartProd = resSlotBuy;
        }

        if (!resStartProd.IsSuccessed)
        {           //no production, popup errormsg
            CQuickLinkHandler.Instance.ProcessIngameErrorTextOnly(resStartProd);
        }
    }

    //---------------------------------------------------
    /// <summary>
    /// Called when buying a new slot for product storage has finished.
    /// </summary>
    /// <param name="_bRes">Bool.</param>
    protected void TryBuySlotResult(bool _bRes)
    {
        // Runs whatever the purchase outcome was; the bool is ignored, and the parent component's
        // stock is refreshed.
        ParentEntry.ParentSelector.ParentComponent.UpdateStock();
    }
}
