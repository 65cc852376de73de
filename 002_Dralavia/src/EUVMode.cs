/// <summary>
/// Direction in which a progress bar's texture coordinates grow; GROW_AUTODETECT picks it from
/// the sprite's UVs.
/// </summary>
public enum EUVMode
{
	GROW_LEFT_TO_RIGHT,
	GROW_TOP_TO_BOTTOM,
	GROW_AUTODETECT
}
