/*
 * Shows a visitor accommodation slot, deriving its panel from the character's wish and building
 * wish producer. Unlike the horse slots, it has no claimable panel and no producer subscription;
 * it relies on slot data events and per-frame polling.
 */
using UnityEngine;
using CCMonoBehaviour;
using static CRTypes;

[SlotType(ESlotType.HUMAN)]
[GuiStatePanel(0, "Locked", typeof(CSlotStatePanelLocked))]
[GuiStatePanel(1, "Free", typeof(CSlotStatePanelFree))]
[GuiStatePanel(2, "Ready", typeof(CSlotStatePanelAccomodationVisitorReady))]
[GuiStatePanel(3, "Buy", typeof(CSlotStatePanelBuy))]
[GuiStatePanel(4, "Busy", typeof(CSlotStatePanelAccomodationVisitorBusy))]
[GuiStatePanel(5, "Wish_available", typeof(CSlotStatePanelAccomodationVisitorWishAvailable))]
[GuiStatePanel(6, "Wish_not_available", typeof(CSlotStatePanelAccomodationVisitorWishNotAvailable))]
public class CGuiSlotAccomodationVisitor : CGuiCharacterSlotBase {
    protected override EGuiSlotState DetermineGuiStateForUsedSlot() {
        if( SlotCharacter == null ) {
            return EGuiSlotState.READY;
        }
        
        // check if fan has wish active that is not currently being produced
        if( SlotCharacter.WishActive && !SlotCharacter.BuildingWishProducingActive ) {
            // The wish is checked before the producer, so an active unproduced wish outranks a
            // running producer. For example, wish active, not in production and producer running
            // gives a wish panel, not BUSY.
            if( SlotCharacter.IsCurrentWishGrantable() ) {
                return EGuiSlotState.WISH_AVAILABLE;
            }
            return EGuiSlotState.WISH_NOT_AVAILABLE;
        }

        CBuildingActionProducer accommodationProducer = GetCurrentBuildingWishProducer();
        if(accommodationProducer != null && accommodationProducer.IsRunning) {
            return EGuiSlotState.BUSY;
        }

        return EGuiSlotState.READY;
    }

	public override void OnUpdate()
	{
		base.OnUpdate();

		// Refreshes each frame while a valid wish waits unproduced.
		if( SlotData.IsUsed && m_lastWish.IsWishValid && !SlotCharacter.BuildingWishProducingActive ) {
			UpdateSlotData();
		}
	}
}
