/// <summary>
/// One stage change of a building, queued by the building upgraded event node until reported.
/// </summary>
public class BuildingUpgradedInfo
{
    public CEntityStationary Stationary;
    public int OldStage;
    public int NewStage;
}
