/*
 * Fills the special panel with the icon of the required horse property, using the same lookup as
 * the main-attribute panel. Unlike that panel, this one puts the sprite into the child named
 * PanelSpecial rather than Icon.
 */
using HorseFarm.Exhibitions;
using UnityEngine;
using UnityEngine.UI;

public class CGuiExhibitionRequirementPanelSpecial : CGuiExhibitionRequirementPanelBase
{

    public CGuiExhibitionRequirementPanelSpecial()
    {
    }

    public new CExhibitionRequirementSpecial Requirement
    {
        get
        {
            return ParentGuiRequirement.Requirement as CExhibitionRequirementSpecial;
        }
    }

    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        Sprite _Sprite = CHorsePropertyIconSpriteInfo.Instance.GetHorsePropertyIconSprite(Requirement.property);
        Image img = this.FindElement<Image>("PanelSpecial", true);
        img.sprite = _Sprite;
    }

}
