/*
 * Fills the level panel by writing the required level as text into the txt_LVL label. The value is
 * formatted with ToString and gets no extra wording.
 */
using HorseFarm.Exhibitions;
using UnityEngine;
using UnityEngine.UI;

public class CGuiExhibitionRequirementPanelLevel : CGuiExhibitionRequirementPanelBase
{

    public CGuiExhibitionRequirementPanelLevel()
    {
    }

    public new CExhibitionRequirementLevel Requirement
    {
        get
        {
            return ParentGuiRequirement.Requirement as CExhibitionRequirementLevel;
        }
    }

    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        Text lbl = this.FindElement<Text>("txt_LVL", true);
        lbl.text = Requirement.level.ToString();
    }

}
