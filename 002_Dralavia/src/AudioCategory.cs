/// <summary>
/// Volume category of a sound.
/// </summary>
public enum AudioCategory
{
	SOUND,
	MUSIC
}
