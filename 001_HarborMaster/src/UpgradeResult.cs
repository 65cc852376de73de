/// <summary>
/// Result of the upgrade dialog, naming the entity and stage it was opened for.
/// </summary>
public class UpgradeResult : BuyResult
{
    public CEntity Entity;
    public int newStage;
}
