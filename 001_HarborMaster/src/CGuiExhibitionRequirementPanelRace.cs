/*
 * Fills the race panel with the localized name of the required horse type. The type is mapped to a
 * localization id, which the localization manager turns into display text in txt_SKILL.
 */
using HorseFarm.Exhibitions;
using UnityEngine;
using UnityEngine.UI;

public class CGuiExhibitionRequirementPanelRace : CGuiExhibitionRequirementPanelBase
{

    public CGuiExhibitionRequirementPanelRace()
    {
    }

    public new CExhibitionRequirementRace Requirement
    {
        get
        {
            return ParentGuiRequirement.Requirement as CExhibitionRequirementRace;
        }
    }

    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        Text lbl = this.FindElement<Text>("txt_SKILL", true);
        lbl.text = CDralaviaLocaManager.GetInstance().Get(CRTypes.GetLocaIdForHorseType(Requirement.race));
    }

}
