/// <summary>
/// Decides whether a button may change into the target state.
/// </summary>
public interface IGuiButtonFilter
{
	bool ButtonAllowed(CGuiButton _Button, CStateObjects.EState _TargetState);
}
