/// <summary>
/// How a sound is played. Callers name the same modes under several names: sound effects play
/// once, music loops. KeepCurrent leaves a sound's mode unchanged.
/// </summary>
public enum PlayType
{
	Once,
	Loop,
	KeepCurrent,
	OneTime = Once,
	SFX = Once,
	sfx = Once,
	SoundEffect = Once,
	MUSIC = Loop
}
