/// <summary>
/// Updated by its CGuiElement on each screen update.
/// </summary>
public interface IScreenUpdateReceiver
{
	void ScreenUpdate();
}
