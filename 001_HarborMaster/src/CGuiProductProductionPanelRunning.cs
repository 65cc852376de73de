/// <summary>
/// Panel for a production in progress; it shows a live countdown and a skip button.
/// </summary>
public class CGuiProductProductionPanelRunning : CGuiProductProductionPanelBase
{
    UnityEngine.UI.Text m_textProgress;

    public CGuiProductProductionPanelRunning()
    {

    }

    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        CTexNameLocaInfo info = ParentEntry.ParentSelector.ParentComponent.FactoryBuilding.GetProductInfo(ParentEntry.InternalProductId);

        UnityEngine.UI.Image image = this.FindElement<UnityEngine.UI.Image>("img_product");
        image.sprite = CWishSpriteInfo.Instance.GetSpriteByName(info.iconName);

        m_textProgress = this.FindElement<UnityEngine.UI.Text>("TimeRemainingText");
        m_textProgress.text = ParentEntry.Producer.GetTimeRemain().GetTimeString();

        //This instance is quite awkard but because there can be serveral such buttons for one entity button names need 
        //to be unique and the response of the building itself is too specialized, thus custom handling in the gui needs to 
        //take place then.
        UnityEngine.UI.Button btn = this.FindElement<UnityEngine.UI.Button>("BtnRCskip");
        btn.onClick.AddListener(OnSkipButtonClicked);

        CBuildingInfoMenu bMenu = GuiLogic as CBuildingInfoMenu;
        if (bMenu != null
         && bMenu.QuickLinkProductInfo.internalProductId == ParentEntry.InternalProductId
         && bMenu.QuickLinkProductInfo.toResolve == CEntityBuildingFactory.CAN_PRODUCE_RESULT.IS_ACCELERATEABLE)
        {
            // The skip button is highlighted only when the quick link asked for acceleration of
            // this product.
            CQuickLinkHandler.Instance.InitTarget(btn);
            CQuickLinkHandler.Instance.SetAutoHide(true);
            bMenu.QuickLinkProductInfo.toResolve = CEntityBuildingFactory.CAN_PRODUCE_RESULT.RESOLVED;
        }
    }

    protected override void OnDeinitGuiElements()
    {
        base.OnDeinitGuiElements();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        //Needs to be constantly updated
        m_textProgress.text = ParentEntry.Producer.GetTimeRemain().GetTimeString();
    }

    private void OnSkipButtonClicked()
    {
        // The building-info button name is passed on to the producer's overhead button handler.
        ParentEntry.Producer.OnEntityOverheadButtonPressed("BtnRCskipBldInfo", null);
    }
}
