/*
 * Fills the gender panel with the icon chosen by the requirement's isFemale flag, which is passed
 * straight to the sprite lookup. As with the other panels, Requirement is null when the parent's
 * requirement is another subtype.
 */
using HorseFarm.Exhibitions;
using UnityEngine;
using UnityEngine.UI;

public class CGuiExhibitionRequirementPanelGender : CGuiExhibitionRequirementPanelBase
{

    public CGuiExhibitionRequirementPanelGender()
    {
    }

    public new CExhibitionRequirementGender Requirement
    {
        get
        {
            return ParentGuiRequirement.Requirement as CExhibitionRequirementGender;
        }
    }

    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        Sprite sprite = CHorsePropertyIconSpriteInfo.Instance.GetGenderIconSprite(Requirement.isFemale);
        Image lbl = this.FindElement<Image>("Icon", true);
        lbl.sprite = sprite;
    }

}
