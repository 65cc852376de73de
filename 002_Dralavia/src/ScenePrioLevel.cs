/// <summary>
/// Priority of a scene effect, from the ones dropped first to the ones kept longest.
/// </summary>
public enum ScenePrioLevel
{
	Low,
	Normal,
	High
}
