/*
 * Declares a second GUI slot for ACTIONHUMAN slots. It differs from the plain service-visitor slot
 * in its Ready panel, and it can find the ACTIONHORSE slot that shares its slot index in the same
 * building.
 */
using HarborMaster;
using Dralavia;

[SlotType(CRTypes.ESlotType.ACTIONHUMAN), GuiStatePanel((int)CSlotStateManager.SlotState.Locked, "Locked", typeof(CSlotStatePanelLocked)),
GuiStatePanel((int)CSlotStateManager.SlotState.Free, "Free", typeof(CSlotStatePanelFree)), GuiStatePanel((int)CSlotStateManager.SlotState.Ready, "Ready", typeof(CSlotStatePanelServiceVisitorHorseReady)),
GuiStatePanel((int)CSlotStateManager.SlotState.Buy, "Buy", typeof(CSlotStatePanelBuy))]
public class CGuiSlotServiceVisitorHorse : CGuiCharacterSlotBase
{
	public CGuiSlotServiceVisitorHorse()
    {

    }

    /// <summary>
    /// Looks up the horse slot through the parent building's slot manager using this slot's own
    /// SlotIdx, so the two slot types must be defined with matching indices. A missing or non-horse
    /// slot trips the assert, and the method then returns null.
    /// </summary>
    public CSlotActionHorse GetAssociatedHorseSlot()
    {
        CSlotManager lManager = this.ParentComponent.building.GetSlotManager();
        CSlotActionHorse lSlot = lManager.GetDefinedSlot(CRTypes.ESlotType.ACTIONHORSE, this.SlotIdx) as CSlotActionHorse;
        CDralaviaDebug.Assert(lSlot != null, "There is not ACTIONHORSE Slot for ACTIONHUMAN Slot number " + this.SlotIdx);
        return lSlot;
    }
}
