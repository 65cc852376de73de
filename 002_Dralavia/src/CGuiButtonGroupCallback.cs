/// <summary>
/// Told when a button of a group is selected or deselected.
/// </summary>
public abstract class CGuiButtonGroupCallback
{
	public abstract void OnSelection(CGuiButton _Button, bool _bSelected);
}
