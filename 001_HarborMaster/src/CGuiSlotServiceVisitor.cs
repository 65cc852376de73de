/*
 * Declares the GUI slot for an ACTIONHUMAN slot. Its attributes map the Locked, Free, Ready and
 * Buy slot states to panel types, and the Ready state uses the service-visitor panel.
 */
using HarborMaster;
using Dralavia;

[SlotType(CRTypes.ESlotType.ACTIONHUMAN), GuiStatePanel((int)CSlotStateManager.SlotState.Locked, "Locked", typeof(CSlotStatePanelLocked)),
GuiStatePanel((int)CSlotStateManager.SlotState.Free, "Free", typeof(CSlotStatePanelFree)), GuiStatePanel((int)CSlotStateManager.SlotState.Ready, "Ready", typeof(CSlotStatePanelServiceVisitorReady)),
GuiStatePanel((int)CSlotStateManager.SlotState.Buy, "Buy", typeof(CSlotStatePanelBuy))]
public class CGuiSlotServiceVisitor : CGuiCharacterSlotBase
{
	public CGuiSlotServiceVisitor()
    {

    }
}
