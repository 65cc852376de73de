/*
 * Shows a single package item tile inside the premium package menu. It holds the item's garage
 * entry data and, once its GUI elements exist, fills the image, an optional tinted overlay and an
 * optional quantity label. When a parent menu has been set, its info button sends the data to that
 * menu's SetItemData.
 */
using UnityEngine;
using UnityEngine.UI;
using HarborMaster;

public class CPremiumPackageMenuItem : CGuiLogicComponent
{
    private CGarageEntryButtonData m_data;
    private CPremiumPackageMenu starterPackMenu;

    public CPremiumPackageMenuItem(CGarageEntryButtonData _data)
        : base()
    {
        m_data = _data;
    }

    public void SetStarterPackageMenuParent(CPremiumPackageMenu parent)
    {
        starterPackMenu = parent;
    }

    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        var image = FindElement<Image>("Image");
        image.sprite = m_data.Sprite;
        
        var imageOverlay = FindElement<Image>("ImageOverlay");
        imageOverlay.gameObject.SetActive(false);
        
        if (m_data.SpriteOverlay != null)
        {
            imageOverlay.gameObject.SetActive(true);
            imageOverlay.sprite = m_data.SpriteOverlay;
            // color is linked to the overlay object but should only be applied to the overlay
            imageOverlay.color = m_data.SpriteColor;
        }
        
        // The quantity label is looked up as optional, so templates without it still work.
        Text txt = FindElement<Text>("Txt_Quantity",false);
        if(txt != null)
        {
            txt.text = m_data.Text;
        }

        // OnButtonClicked dereferences the parent menu, so the listener is added only when a
        // parent is set.
        if (starterPackMenu != null)
        {
            Button btn = FindElement<Button>("BtnInfo");
            btn.onClick.AddListener(OnButtonClicked);
        }


    }

    public void OnButtonClicked()
    {
        starterPackMenu.SetItemData(m_data);
    }
}
