/// <summary>
/// Direction in which a progress bar's quad grows.
/// </summary>
public enum EVertMode
{
	GROW_LEFT_TO_RIGHT,
	GROW_RIGHT_TO_LEFT,
	GROW_BOTTOM_TO_TOP
}
