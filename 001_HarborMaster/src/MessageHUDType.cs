/// <summary>
/// Two message HUD modes numbered 1 and 2, so 0 matches neither.
/// </summary>
public enum MessageHUDType
{
	QUEUED = 1,
	INSTANT = 2
}
