/*
 * Fills the main-attribute panel with the icon of the required horse property. The icon comes from
 * the same lookup the special panel uses, but here it is placed in the child named Icon.
 */
using HorseFarm.Exhibitions;
using UnityEngine;
using UnityEngine.UI;

public class CGuiExhibitionRequirementPanelMainAttribute : CGuiExhibitionRequirementPanelBase
{

    public CGuiExhibitionRequirementPanelMainAttribute()
    {
    }

    public new CExhibitionRequirementMainAttribute Requirement
    {
        get
        {
            return ParentGuiRequirement.Requirement as CExhibitionRequirementMainAttribute;
        }
    }

    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();
        
        Sprite _Sprite = CHorsePropertyIconSpriteInfo.Instance.GetHorsePropertyIconSprite(Requirement.property);
        Image img = this.FindElement<Image>("Icon", true);
        img.sprite = _Sprite;
    }

}
