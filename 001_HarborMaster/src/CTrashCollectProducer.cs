/*
 * Drives a trash entity's producer, which starts out finished. Init configures autostart with a
 * claim button, no auto-claim and no progress bar. After base initialization it sets the produced
 * value to 1 and the state to FINISHED. Pressing the overhead "claim" element calls Claim. OnClaim
 * then records a RESOURCE_HARVESTED KPI and removes the owning entity.
 */
using UnityEngine;
using HarborMaster.KPI;
using UnityEngine.UI;

class CTrashCollectProducer : CResourceProducer
{ //==========================================================================
	// Constants
	//==========================================================================
	const string c_ClaimButtonPath = "OverheadUI/Overhead_Clean";
	
	//==========================================================================
	// Constructor
	//==========================================================================
	public CTrashCollectProducer()
	{
	}
	
	//==========================================================================
	// Methods
	//==========================================================================
	public override void Init(CEntity _Owner)
	{
		// This producer logic automatically generates finish state and awards the player.
		
		SetClaimButton("claim", c_ClaimButtonPath);
		m_StartMode = EStartMode.AUTOSTART;
		m_bAutoClaim = false;
		m_fIconAutoClaimTime = 1.0f;
		m_bUseProgressBar = false;
		
		base.Init(_Owner);
		
		// These are assigned after base.Init, so they are the values in effect once Init returns.
		m_ProducedValue = 1;
		State = EState.FINISHED;	// We do not need input!	
	}
	
	public override void OnEntityOverheadButtonPressed(string _elementId, Selectable _button)
	{
		base.OnEntityOverheadButtonPressed(_elementId, _button);
		HandleButtonPressed(_elementId, _button);
	}
	
	/// <summary>
	/// Virtual so subclasses can react to other overhead element ids. Here only "claim" acts.
	/// </summary>
	protected virtual void HandleButtonPressed(string _elementId, Selectable _button)
	{
		if(_elementId == "claim")
		{
			Claim();
		}
	}
	
	protected override void OnClaim()
	{
		base.OnClaim();
		
		CEntityKPI kpi = new CEntityKPI(EKPIType.RESOURCE_HARVESTED, Owner.uid, Owner.EntityId);
		CKPIManager.Instance.AddKPI(kpi);
		
		// Removal comes after the base claim and the KPI, so the KPI still reads the owner's ids.
		CEntityManager.Instance.RemoveEntity(m_Owner);
	}
}
