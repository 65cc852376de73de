/*
 * Fills an attribute panel with the required attribute value as text. The speed, jump, endurance
 * and skills states all share this panel.
 */
using HorseFarm.Exhibitions;
using UnityEngine;
using UnityEngine.UI;

public class CGuiExhibitionRequirementPanelAttribute : CGuiExhibitionRequirementPanelBase
{

    public CGuiExhibitionRequirementPanelAttribute()
    {
    }

    public new CExhibitionRequirementAttribute Requirement
    {
        get
        {
            return ParentGuiRequirement.Requirement as CExhibitionRequirementAttribute;
        }
    }

    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        // Passing false lets this child be absent. When it is present it is hidden, so this panel
        // never shows that icon.
        RectTransform tfMainAttrIcon = FindTransform("Square_HauptAttribute", false);
        if (tfMainAttrIcon != null)
            tfMainAttrIcon.gameObject.SetActive(false);

        Text skill = this.FindElement<Text>("txt_SKILL", true);
        skill.text = Requirement.reqAttrValue.ToString();
    }

}
