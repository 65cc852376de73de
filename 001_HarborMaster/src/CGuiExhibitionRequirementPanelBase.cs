/// <summary>
/// Common base for requirement panels. ParentGuiRequirement is null unless the parent is a
/// CGuiExhibitionRequirement.
/// </summary>
public class CGuiExhibitionRequirementPanelBase : CGuiLogicComponent
{
    public CGuiExhibitionRequirementPanelBase()
    {
    }

    public CGuiExhibitionRequirement ParentGuiRequirement { get { return Parent as CGuiExhibitionRequirement; } }
}
