/// <summary>
/// Fills one production entry's panel with a product's icon, its localized name and the building
/// level that the product's wish data requires. It also wires the production button so that it
/// opens the building part shop. OnInitGuiElements looks the product up by
/// ParentEntry.InternalProductId, both in the factory's product info and in the wish list. It
/// stores the required level in m_iRequiredBuildingLevel, and the click handler reuses it later.
/// </summary>
public class CGuiProductProductionPanelLockedBuildingLevel : CGuiProductProductionPanelBase
{
    //int level we need to have in the required building
    private int m_iRequiredBuildingLevel = -1;

    public CGuiProductProductionPanelLockedBuildingLevel()
    {

    }

    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        //////////////////////////////////////////
        // info
        //////////////////////////////////////////
        CTexNameLocaInfo info = ParentEntry.ParentSelector.ParentComponent.FactoryBuilding.GetProductInfo(ParentEntry.InternalProductId);

        SEntityWishes wishes = ParentEntry.ParentSelector.ParentComponent.FactoryBuilding.DescriptionContainer.Description.WishDefinition;
        SEntityWishes.SProductWishData productWish = wishes.m_ProductWishes[ParentEntry.InternalProductId];
        // Kept so that the click handler can pass the level to the part shop without reading the
        // wish data again; it stays -1 until init has run.
        m_iRequiredBuildingLevel = productWish.m_BuildingLevel;

        UnityEngine.UI.Image image = this.FindElement<UnityEngine.UI.Image>("img_product");
        image.sprite = CWishSpriteInfo.Instance.GetSpriteByName(info.iconName);

        UnityEngine.UI.Text txt = this.FindElement<UnityEngine.UI.Text>("txt_BLDNAME");
        txt.text = CDralaviaLocaManager.GetInstance().Get(info.locaId);

        UnityEngine.RectTransform rect = FindTransform("LevelHouse");

        txt = CUnityUtils.FindScript<UnityEngine.UI.Text>(rect.gameObject, "Txt");
        txt.text = productWish.m_BuildingLevel.ToString();


        UnityEngine.UI.Button btn = this.FindElement<UnityEngine.UI.Button>("btn_production");
        btn.onClick.AddListener(OnPartsShopClicked);
    }

    protected override void OnDeinitGuiElements()
    {
        base.OnDeinitGuiElements();
    }


    private void OnPartsShopClicked()
    {
        // The building info menu is closed first, and then the part shop opens for the stored
        // level.
        ParentEntry.ParentSelector.ParentComponent.buildingInfoMenu.CloseSelf();
        ParentEntry.ParentSelector.ParentComponent.FactoryBuilding.ShowBuildingPartShop(m_iRequiredBuildingLevel);
    }
}
