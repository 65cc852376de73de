/*
 * Shows the picture of the item that an exhibition requires.
 */
using HorseFarm.Exhibitions;
using UnityEngine;
using UnityEngine.UI;

public class CGuiExhibitionRequirementPanelItem : CGuiExhibitionRequirementPanelBase
{

    public CGuiExhibitionRequirementPanelItem()
    {
    }

    public new CExhibitionRequirementItem Requirement
    {
        get
        {
            return ParentGuiRequirement.Requirement as CExhibitionRequirementItem;
        }
    }

    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();
        
        // The item id is resolved to its description first, because the sprite is looked up by the
        // description's sprite name and not by the id. The image that gets filled is the child
        // named PanelItems.
        CExhibitionItemDescription _Description = CDescriptionRegistry.Instance.GetExhibitionItemDescription(Requirement.itemId);

        Sprite sprite = CSingleton<CExhibitionItemSpriteInfo>.Instance.GetExhibitionItemSprite(_Description.Spritename);
        Image img = this.FindElement<Image>("PanelItems", true);
        img.sprite = sprite;
    }

}
