/*
 * Producer for an expansion zone that starts ready. Its ExpandZone overhead button runs a buy
 * chain with the producer's in and out tables and the zone's level requirement. A confirmed
 * purchase starts production, marks it done and updates it at once. Claiming unlocks the zone,
 * records a KPI, removes the zone entity and marks expansion zones dirty.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using HarborMaster.KPI;

class CExpansionZoneProducer : CResourceProducer
{
	public override void Init(CEntity _Owner)
	{
		m_StartMode = EStartMode.READY;
		m_bAutoClaim = true;
		m_fIconAutoClaimTime = 1f;
		m_bUseProgressBar = true;

		SetReadyForProductionButton("ExpandZone", Description.m_readyOverheadBtnPrefab);

		base.Init(_Owner);
	}

	protected override void OnClaim()
	{
		base.OnClaim();

		CHomeTownManager.Instance.SetExpansionZoneUnlocked(Owner.uid);
        CEntityKPI kpi = new CEntityKPI(EKPIType.ZONE_UNLOCKED, Owner.uid, Owner.EntityId);
        CKPIManager.Instance.AddKPI(kpi);

        // The owner is removed only after the unlock and KPI calls have read its uid and entity
        // id.
        CEntityManager.Instance.RemoveEntity(m_Owner);

		if (CHomeTownManager.Instance != null)
		{
			CHomeTownManager.Instance.SetExpansionZonesDirty();
		}
	}

	public override void OnEntityOverheadButtonPressed(string _elementId, Selectable _button)
	{
		base.OnEntityOverheadButtonPressed(_elementId, _button);

		if (_elementId == "ExpandZone")
		{
			CEntityExpansionZone zoneEntity = Owner as CEntityExpansionZone;
			CExpansionZoneProducer producer = zoneEntity.GetProducer<CExpansionZoneProducer>();

			CResourceTable inTable = producer.GetInTable();
			CResourceTable outTable = producer.OutTable;

			CEntityDescriptionExpansionZone descriptionZone =
				zoneEntity.DescriptionContainer.ExpansionZoneDescription;

			CDialogHelper.HandleBuyChain(CDialogHelper.eBUYCHAIN_PREASK_METHOD.ALTERNATIVE,
							             10400, 
							             descriptionZone.m_LevelRequirement, 
							             inTable,
							             outTable,
							             OnTryProductionResult, 
							             true);
		}
	}

	private void OnTryProductionResult(CDialogResult _result)
	{
		bool bOk = _result.m_bOk;

		if (bOk)
		{
			CEntityExpansionZone zoneEntity = Owner as CEntityExpansionZone;
			CExpansionZoneProducer producer = zoneEntity.GetProducer<CExpansionZoneProducer>();

			// Pays with the confirmed dialog's cost table, then SetDone and an immediate OnUpdate
			// complete production without waiting.
			producer.TryStartProduction(((CBuyDialogParams)_result.m_DialogParams).m_CostTable, 0, 1, 1f);
			producer.SetDone();
			producer.OnUpdate(SDateTime.Now());
		}
	}
}
