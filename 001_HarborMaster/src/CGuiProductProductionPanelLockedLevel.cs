/// <summary>
/// Fills one production entry's panel with a product's icon and localized name, and shows the
/// m_Level value from its wish data under LevelIcon. The product is looked up by
/// ParentEntry.InternalProductId in both the product info and m_ProductWishes, so that id must be a
/// valid wish index. The panel registers no button handler.
/// </summary>
public class CGuiProductProductionPanelLockedLevel : CGuiProductProductionPanelBase
{
    public CGuiProductProductionPanelLockedLevel()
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

        UnityEngine.UI.Image image = this.FindElement<UnityEngine.UI.Image>("img_product");
        image.sprite = CWishSpriteInfo.Instance.GetSpriteByName(info.iconName);


        UnityEngine.UI.Text txt = this.FindElement<UnityEngine.UI.Text>("txt_BLDNAME");
        txt.text = CDralaviaLocaManager.GetInstance().Get(info.locaId);



        UnityEngine.RectTransform rect = FindTransform("LevelIcon");

        txt = CUnityUtils.FindScript<UnityEngine.UI.Text>(rect.gameObject, "Txt");
        // m_Level is the value that the selector compares with the player's level when it chooses
        // this locked state.
        txt.text = productWish.m_Level.ToString();
    }

    protected override void OnDeinitGuiElements()
    {
        base.OnDeinitGuiElements();
    }
}
