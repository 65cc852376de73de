/*
 * A yes/no dialog offering to re-age an old horse for a cost looked up by the horse's level. Yes
 * runs the buy chain, and on success it consumes the returned cost, resets the horse to age 1 and
 * notifies observers with true. No, or a failed purchase, retires the horse: it goes to
 * COldHorseManager, leaves its stable slot and the entity lists, a HORSE_OLD KPI is logged, and
 * observers get false.
 */
using HarborMaster;
using HarborMaster.KPI;
using UnityEngine;

public class CDialogOldHorseParams : CYesNoDialogParams
{
    public CEntityHorse horse;
    /// <summary>
    /// Reports to observers whether the horse stays available.
    /// </summary>
    public System.Action<bool> delegateHorseAviable;
}

public class CDialogOldHorse : CYesNoDialog
{
    CDialogOldHorseParams m_Params;
    CResourceTable m_CostTable = new CResourceTable();

    public CDialogOldHorse()
    {
        Scene = "DialogOldHorse";
        IsPopup = false;
    }

    public override void OnParams(CLogicParams _Params)
    {
        // Subscribes before base.OnParams so the result handler is attached by the time the base
        // class takes the params.
        m_Params = _Params as CDialogOldHorseParams;
        m_Params.DelegateDialogResult += ResultCallback;

        base.OnParams(m_Params);
    }

    public override void OnStart()
    {
        base.OnStart();

        CGuiResourceIcon RCcount = FindTransform("CostRC", true).GetComponent<CGuiResourceIcon>();
        
        // m_CostTable is filled here and later passed to the buy chain, so the cost shown and the
        // cost charged come from the same lookup.
        m_CostTable = CStaticDataManager.Instance.GetHorseParamManager().GetHorseReagingCost(m_Params.horse.Level);
        int RCcost = m_CostTable.GetRowValueByTypeOrNull(CRTypes.EResourceType.RC);
        RCcount.SetText(RCcost.ToString());
    }

    void ResultCallback(CYesNoDialogResult result)
    {
        if (m_Params.horse == null)
            return;

        if (result.yesPressed)
        {
            // Level -1 skips the level check, and NO_ASK goes straight to the resource check.
            CDialogHelper.HandleBuyChain(CDialogHelper.eBUYCHAIN_PREASK_METHOD.NO_ASK, 803119, -1, m_CostTable, null, OnTryBuyReage);
        }
        else
        {
            COldHorseManager.Instance.AddOldHorse(m_Params.horse);

            // remove Horse from Stable
            CEntityStationaryWithSlots Stable = m_Params.horse.LinkedEntity as CEntityStationaryWithSlots;
            // A horse not linked to a slotted building skips the slot removal but is still removed
            // from the entity lists.
            if (Stable != null)
            {
                Stable.RemoveEntityFromSlot(m_Params.horse);
            }

            CEntityManager.Instance.RemoveEntity(m_Params.horse);
            CEntityManager.Instance.RemoveFromEntityList(m_Params.horse);

            // add KPI to Horse Kill
            CKPI kpi = new CEntityKPI(EKPIType.HORSE_OLD, m_Params.horse.uid, m_Params.horse.EntityId);
            CKPIManager.Instance.AddKPI(kpi);

            // call delegate (for observers which subscribed to us)
            if (m_Params.delegateHorseAviable != null)
            {
                m_Params.delegateHorseAviable(false);
            }
        }
    }

    void OnTryBuyReage(CDialogResult result)
    {
        if (result.m_bOk)
        {
            CResourceKPI kpi = new CResourceKPI(EKPIReason.REASON_HORSE_REAGE, m_Params.horse.uid, m_Params.horse.EntityId);
            // Consumes the cost table in the result, not m_CostTable, because the buy chain may
            // have turned VC into RC.
            CPlayerManager.Instance.ConsumeResources((result.m_DialogParams as CBuyDialogParams).m_CostTable, kpi);

            // reage horse to 1
            m_Params.horse.ReageTo(1);

            // call delegate (for observers which subscribed to us)
            if (m_Params.delegateHorseAviable != null)
            {
                m_Params.delegateHorseAviable(true);
            }
        }
        else
        {
            // A cancelled or failed purchase is handled like pressing No, so the horse is retired.
            ResultCallback(new CYesNoDialogResult(m_Params, false));
        }
    }
}
