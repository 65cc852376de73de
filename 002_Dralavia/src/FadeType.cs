/// <summary>
/// Fade state of a sound.
/// </summary>
public enum FadeType
{
	NONE,
	IN,
	OUT
}
