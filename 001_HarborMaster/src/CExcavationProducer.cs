/*
 * Resource producer for excavating obstacles. Its overhead shows a start button and later a claim
 * button, with a progress bar and no auto claim. Pressing start tries to begin production and
 * pressing claim collects it. Claiming records a harvested-resource KPI for the owner and then
 * removes the owner entity.
 */
using HarborMaster.KPI;


class CExcavationProducer : CResourceProducer
{
    public CExcavationProducer()
    {
    }

    public override void Init(CEntity _Owner)
    {
        SetReadyForProductionButton("start", "OverheadUI/Overhead_Obstacle");
        SetClaimButton("claim", "OverheadUI/Overhead_Finished");

        m_FinishedSfxId = "sfx_farm_universal_item_popup";
        m_ClaimSfxId = "sfx_farm_universal_item_farm";
        m_fIconAutoClaimTime = 1.0f;
        m_bAutoClaim = false;
        m_bUseProgressBar = true;

        m_rcSkipGlobalsKey = "RCSkipExcavation";

        base.Init(_Owner);
    }

    public override void OnEntityOverheadButtonPressed(string _elementId, UnityEngine.UI.Selectable _button)
    {
        base.OnEntityOverheadButtonPressed(_elementId, _button);

        HandleButtonPressed(_elementId, _button);
    }

    protected virtual void HandleButtonPressed(string _elementId, UnityEngine.UI.Selectable _button)
    {
        if (_elementId == "start")
        {
            TryStartProduction();
        }
        else if (_elementId == "claim")
        {
            Claim();
        }
    }

    protected override void OnClaim()
    {
        base.OnClaim();

        CEntityKPI kpi = new CEntityKPI(EKPIType.RESOURCE_HARVESTED, Owner.uid, Owner.EntityId);
        CKPIManager.Instance.AddKPI(kpi);

        // Removal happens after the KPI has been built from the owner's ids.
        CEntityManager.Instance.RemoveEntity(m_Owner);
    }
}
