using UnityEngine;
using UnityEngine.UI;
using Dralavia;

/// <summary>
/// Confirmation dialog for unlocking an expansion zone; expects the zone entity in m_DialogParams.m_UserData.
/// </summary>
public class CExpansionZoneUnlockDialog : CDialog {
	// CONSTRUCTOR
	public CExpansionZoneUnlockDialog() {
		Scene = "BuyDialog";
	}
	
	/// <summary>
	/// Called when Start() is called on the logic.
	/// Overrider the method and add custom initialization code.
	/// </summary>
	public override void OnStart ( ) {
		base.OnStart();
		
		// A null here fails the assert below; every later step dereferences the zone, so the
		// dialog must only be opened for an expansion zone.
		CEntityExpansionZone zoneEntity = m_DialogParams.m_UserData as CEntityExpansionZone;
		CDralaviaDebug.Assert(zoneEntity != null);
		
		TitleTextBox.text = CDralaviaLocaManager.GetInstance().Get(10400);
		DescriptionTextBox.text = CDralaviaLocaManager.GetInstance().Get(10401);
		
		// Fill resource list
		CCMonoBehaviour.CGuiResourceList resList = FindElement<CCMonoBehaviour.CGuiResourceList>("CostResList", true);
		// The cost list is filled from the producer's input table; with no input table the list
		// stays empty.
		CExpansionZoneProducer producer2 = zoneEntity.GetProducer<CExpansionZoneProducer>();
		CResourceTable table2 = producer2.GetInTable();
		if ( table2 != null ) {
			for ( int i = 0; i < table2.GetNumRows(); i++) {
				resList.AddResourceIcon(table2.GetRow(i), new CCMonoBehaviour.CGuiResourceList.CIconConstructionParams(Color.red, CCMonoBehaviour.CGuiResourceList.CIconConstructionParams.TextColorProperty.CheckIconValueAndSetOrDefault));
			}
		}
	}
	/// <summary>
	/// Called when a button is released on this screen.
	/// </summary>
	/// <param name='_Button'>The released button.</param>
	/// <param name='_EventIdentifier'>The identifier of the button.</param>
	public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier) {
		if (_EventIdentifier == "BtnOk") {
			CEntityExpansionZone zoneEntity = m_DialogParams.m_UserData as CEntityExpansionZone;
			
			CExpansionZoneProducer producer = zoneEntity.GetProducer<CExpansionZoneProducer>();
			CResourceTable inTable = producer.GetInTable();
			CResourceTable outTable = producer.OutTable;
			
			// The buy chain asks first, then reports back through OnTryProductionResult with the
			// confirmed cost table.
			CDialogHelper.HandleBuyChain(CDialogHelper.eBUYCHAIN_PREASK_METHOD.RC_ASK, 803100, -1, inTable, outTable, OnTryProductionResult );
		} else {
			base.OnUGuiButtonReleased(_Button, _EventIdentifier);
		}
	}
	
	private void OnTryProductionResult(CDialogResult _result) {
		bool result = _result.m_bOk;
		
		// Both branches close the dialog; only a confirmed purchase starts and finishes the unlock
		// production.
		if (result == true) {
			CEntityExpansionZone zoneEntity = m_DialogParams.m_UserData as CEntityExpansionZone;
			
			CExpansionZoneProducer producer = zoneEntity.GetProducer<CExpansionZoneProducer>();
			// The cost comes from the buy dialog params, not the producer's own table, so it is
			// the amount that was actually confirmed.
			producer.TryStartProduction((_result.m_DialogParams as CBuyDialogParams).m_CostTable, 0, 1, 1.0f);
			// Marking done and updating at once completes the unlock immediately instead of
			// waiting for a production timer.
			producer.SetDone();
			producer.OnUpdate(SDateTime.Now());
			CLogicManager.Instance.RemoveLogic(this);
		} else {
			CLogicManager.Instance.RemoveLogic(this);
		}
	}
}
