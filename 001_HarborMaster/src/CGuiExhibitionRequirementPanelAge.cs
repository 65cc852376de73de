/*
 * Fills the age panel with the icon for the required age group. Requirement casts the parent's
 * requirement with as, so it is null when the parent holds another kind of requirement.
 */
using HorseFarm.Exhibitions;
using UnityEngine;
using UnityEngine.UI;

public class CGuiExhibitionRequirementPanelAge : CGuiExhibitionRequirementPanelBase
{

    public CGuiExhibitionRequirementPanelAge()
    {
    }

    public CExhibitionRequirementAge Requirement
    {
        get
        {
            return ParentGuiRequirement.Requirement as CExhibitionRequirementAge;
        }
    }

    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        Sprite _Sprite = CHorsePropertyIconSpriteInfo.Instance.GetHorseAgingGroupIconSprite(Requirement.ageGroup);
        Image img = this.FindElement<Image>("Icon", true);
        img.sprite = _Sprite;
    }

}
