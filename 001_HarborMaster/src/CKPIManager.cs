/*
 * Holds a static Instance between add and remove. AddKPI runs CheckForCompleteness on each KPI,
 * serializes it and syncs it to the game service under the KPI category.
 */
using Dralavia;

public class CKPIManager : CDralaviaManagerBase
{
    private static CKPIManager s_Instance;

    public static CKPIManager Instance
    {
        get { return s_Instance; }
    }

    protected override void OnAddManager()
    {
        base.OnAddManager();

        s_Instance = this;
    }

    protected override void OnRemoveManager()
    {
        base.OnRemoveManager();

        s_Instance = null;
    }

    public void AddKPI(HarborMaster.KPI.CKPI _kpi)
    {
        _kpi.CheckForCompleteness();

        var kpi = _kpi.Serialize();

        HarborMaster.CGameServiceManager.Instance.SyncData(ESerializedEntityCategory.KPI, kpi);
    }
}
