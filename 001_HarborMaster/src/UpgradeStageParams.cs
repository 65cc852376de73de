/// <summary>
/// Parameters of the upgrade dialog: the entity to upgrade and the stage it would reach.
/// </summary>
public class UpgradeStageParams : BuyParameters
{
    public CEntity m_Entity;
    public int newStage;
}
