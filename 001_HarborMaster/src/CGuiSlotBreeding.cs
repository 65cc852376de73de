/*
 * Shows a breeding slot. A used slot is BUSY unless its character has an active wish not yet in
 * production; in that case grantability picks one of two wish panels. OnUpdate re-evaluates each
 * frame while such a wish is valid.
 */
using UnityEngine;
using static CRTypes;

[SlotType(ESlotType.HORSE)]
[GuiStatePanel(0, "Locked", typeof(CSlotStatePanelLocked))]
[GuiStatePanel(1, "Free", typeof(CSlotStatePanelBreedingFree))]
[GuiStatePanel(3, "Buy", typeof(CSlotStatePanelBuy))]
[GuiStatePanel(4, "Busy", typeof(CSlotStatePanelBreedingBusy))]
[GuiStatePanel(5, "Wish_available", typeof(CSlotStatePanelAccomodationHorseWishAvailable))]
[GuiStatePanel(6, "Wish_not_available", typeof(CSlotStatePanelAccomodationHorseWishNotAvailable))]
public class CGuiSlotBreeding : CGuiCharacterSlotBase {
    protected override EGuiSlotState DetermineGuiStateForUsedSlot() {
        // check if if horse has wish active that is not currently being produced
        if( SlotCharacter.WishActive && !SlotCharacter.BuildingWishProducingActive ) {
            if( SlotCharacter.IsCurrentWishGrantable() ) {
                return EGuiSlotState.WISH_AVAILABLE;
            }
            return EGuiSlotState.WISH_NOT_AVAILABLE;
        }
        // Reached for every used slot without a pending wish; this slot registers no Ready panel.
        return EGuiSlotState.BUSY;
    }

	public override void OnUpdate()
	{
		base.OnUpdate();
		
		if( SlotData.IsUsed && m_lastWish.IsWishValid && !SlotCharacter.BuildingWishProducingActive ) {
			UpdateSlotData();
		}
	}
}
