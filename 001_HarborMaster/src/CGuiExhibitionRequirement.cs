/*
 * Shows one exhibition requirement as a GUI element that switches between child panels by
 * requirement kind. The GuiStatePanel attributes map each panel state to a child object name and
 * the panel class that drives it, and the four attribute states share one class. During
 * initialization the requirement's type becomes the active state, and the chosen panel then reads
 * the requirement back through its parent.
 */
using HorseFarm.Exhibitions;
using UnityEngine;

[GuiStatePanel(Element.ePanelStates.ePanelAge, "PanelAge", typeof(CGuiExhibitionRequirementPanelAge))]
[GuiStatePanel(Element.ePanelStates.ePanelRace, "PanelRace", typeof(CGuiExhibitionRequirementPanelRace))]
[GuiStatePanel(Element.ePanelStates.ePanelGender, "PanelGender", typeof(CGuiExhibitionRequirementPanelGender))]
[GuiStatePanel(Element.ePanelStates.ePanelAttribSpeed, "PanelAttribSpeed", typeof(CGuiExhibitionRequirementPanelAttribute))]
[GuiStatePanel(Element.ePanelStates.ePanelAttribJump, "PanelAttribJump", typeof(CGuiExhibitionRequirementPanelAttribute))]
[GuiStatePanel(Element.ePanelStates.ePanelAttribEndurance, "PanelAttribEndurance", typeof(CGuiExhibitionRequirementPanelAttribute))]
[GuiStatePanel(Element.ePanelStates.ePanelAttribSkills, "PanelAttribSkills", typeof(CGuiExhibitionRequirementPanelAttribute))]
[GuiStatePanel(Element.ePanelStates.ePanelItems, "PanelItems", typeof(CGuiExhibitionRequirementPanelItem))]
[GuiStatePanel(Element.ePanelStates.ePanelMainAttribute, "PanelMainAttribute", typeof(CGuiExhibitionRequirementPanelMainAttribute))]
[GuiStatePanel(Element.ePanelStates.ePanelLevel, "PanelLevel", typeof(CGuiExhibitionRequirementPanelLevel))]
[GuiStatePanel(Element.ePanelStates.ePanelSpecial, "PanelSpecial", typeof(CGuiExhibitionRequirementPanelSpecial))]
public class CGuiExhibitionRequirement : CGuiLogicComponentWithStatePanels
{
    /// <summary>
    /// Set once by the constructor, and every panel reads its data from here by casting it to its
    /// own requirement subtype.
    /// </summary>
    CExhibitionRequirement m_requirement;

    RectTransform m_imgCheck;
    RectTransform m_imgPercent;

    public CGuiExhibitionRequirement(CExhibitionRequirement _requirement)
    {
        m_requirement = _requirement;
    }

    public CExhibitionRequirement Requirement
    {
        get
        {
            return m_requirement;
        }
    }

    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();

        // The requirement type's numeric value is used directly as the panel state, so that
        // enumeration must keep the same values as ePanelStates for the right panel to appear.
        GuiState = (int)m_requirement.type;

        m_imgCheck = FindTransform("img_Check", true);
        m_imgPercent = FindTransform("visualizePercent", true);
    }

    /// <summary>
    /// Uses the transform found in OnInitGuiElements, so it may only be called after
    /// initialization, because before that m_imgCheck is still null.
    /// </summary>
    public void SetCheckmarkVisible(bool _bVisible)
    {
        m_imgCheck.gameObject.SetActive(_bVisible);
    }

    /// <summary>
    /// Follows the same order rule as SetCheckmarkVisible, because m_imgPercent is only set during
    /// initialization.
    /// </summary>
    public void SetPercentVisible(bool _bVisible)
    {
        m_imgPercent.gameObject.SetActive(_bVisible);
    }
}
