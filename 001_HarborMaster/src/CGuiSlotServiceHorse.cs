/*
 * Shows a service horse slot. A used slot is CLAIMABLE when its building wish producer exists and
 * can be claimed, and READY otherwise; no busy or wish panels are registered.
 */
using UnityEngine;
using static CRTypes;

[SlotType(ESlotType.ACTIONHORSE)]
[GuiStatePanel(0, "Locked", typeof(CSlotStatePanelLocked))]
[GuiStatePanel(1, "Free", typeof(CSlotStatePanelFree))]
[GuiStatePanel(2, "Ready", typeof(CSlotStatePanelServiceHorseReady))]
[GuiStatePanel(3, "Buy", typeof(CSlotStatePanelBuy))]
[GuiStatePanel(7, "Claimable", typeof(CSlotStatePanelServiceHorseClaimable))]
public class CGuiSlotServiceHorse : CGuiCharacterSlotBase {
	protected override EGuiSlotState DetermineGuiStateForUsedSlot() {
		CBuildingActionProducer production = GetCurrentBuildingWishProducer();
		
		if( production != null && production.IsClaimable() ) {
			return EGuiSlotState.CLAIMABLE;
		}
		
		return EGuiSlotState.READY;
	}
}
