/*
 * Shows the resources earned while offline as icons when the popup starts. It grants them when the
 * dialog ends, whichever way it is closed.
 */
using UnityEngine;

public class CDialogOfflineCalculation : CDialog
{
    private CDialogOfflineCalculationParams m_Params;

    public CDialogOfflineCalculation()
    {
        Scene = "DialogOfflineCalculation";
        IsPopup = true;
    }

    public override void OnParams(CLogicParams _Params)
    {
        base.OnParams(_Params);

        m_Params = _Params as CDialogOfflineCalculationParams;
    }

    public override void OnStart()
    {
        base.OnStart();

        CCMonoBehaviour.CGuiResourceList rewardResList = FindElement<CCMonoBehaviour.CGuiResourceList>("RewardResList", true);

        CDralaviaDebug.Assert(rewardResList != null, "RewardResList not found.");
        // m_Params must be a CDialogOfflineCalculationParams. OnParams casts with as, so any other
        // type leaves it null.
        for (int i = 0; i < m_Params.m_RewardTable.GetNumRows(); ++i)
        {
            CResourceTable.CTableRow res = m_Params.m_RewardTable.GetRow(i);
            rewardResList.AddResourceIcon(res);
        }
    }

    public override void OnEnd()
    {
        //Give reward on close
        if (m_Params.m_RewardTable.GetNumRows() > 0)
        {
            CPlayerManager.Instance.AdjustResourceAmount(m_Params.m_RewardTable, true,
                new HarborMaster.KPI.CResourceKPI(HarborMaster.KPI.EKPIReason.REASON_OFFLINE_CALCULATION, -1, -1));
        }

        // The reward is granted before the base class finishes ending the dialog.
        base.OnEnd();
    }
}

public class CDialogOfflineCalculationParams : CDialogParams
{
    public int m_OfflineTime;
    /// <summary>
    /// Starts as an empty table, so the loops and row count checks never see null.
    /// </summary>
    public CResourceTable m_RewardTable = new CResourceTable();

    public CDialogOfflineCalculationParams(string _Identifier) : base(_Identifier)
    {
        m_bCloseOnOk = true;
        m_bHasOkButton = true;
    }

}
