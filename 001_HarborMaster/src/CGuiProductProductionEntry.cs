/*
 * Presents one production slot of a building menu as seven state panels. Each panel is bound to a
 * named child object, for example OPERATING to "Running" and FREE to "Buy". The entry holds the
 * slot, its producer and an internal product id, and the panels read these through ParentEntry.
 * The owning CGuiProductProductionSelector is reached through Parent.
 */
using UnityEngine;
using UnityEngine.UI;



// Sub Elements exist for different GUI states and reflect these...
// ...in order to make GUI development much easier for non technical people!
[GuiStatePanelAttribute((int)EGuiSlotState.OPERATING, "Running", typeof(CGuiProductProductionPanelRunning))]
[GuiStatePanelAttribute((int)EGuiSlotState.READY, "Ready", typeof(CGuiProductProductionPanelReady))]
[GuiStatePanelAttribute((int)EGuiSlotState.UNCLAIMED, "Claimable", typeof(CGuiProductProductionPanelClaimable))]
[GuiStatePanelAttribute((int)EGuiSlotState.FREE, "Buy", typeof(CGuiProductProductionPanelBuy))]
[GuiStatePanelAttribute((int)EGuiSlotState.LOCKED_LEVEL, "ProductLocked_LvL", typeof(CGuiProductProductionPanelLockedLevel))]
[GuiStatePanelAttribute((int)EGuiSlotState.LOCKED_BUILDING_LEVEL, "ProductLocked_BldLvL",typeof(CGuiProductProductionPanelLockedBuildingLevel))]
[GuiStatePanelAttribute((int)EGuiSlotState.LOCKED, "Locked", typeof(CGuiProductProductionPanelLocked))]


public class CGuiProductProductionEntry : CGuiLogicComponentWithStatePanels
{
	public CSlotBase 								Slot;
	public CBuildingResourceProductProducer 		Producer;
    /// <summary>
    /// Defaults to -1; the Buy panel treats -1 as the entry that may take a BUY_PRODUCER quick
    /// link.
    /// </summary>
    public int InternalProductId = -1;

	/// <summary>
	/// Built directly with its data, whereas the panel types are created by reflection through
	/// parameterless constructors.
	/// </summary>
	public CGuiProductProductionEntry(int _internalProductId, CSlotBase _slot, CBuildingResourceProductProducer _producer)
	{
		InternalProductId = _internalProductId;
		Slot = _slot;
		Producer = _producer;
	}
	
	// Methods ---------------------------------------------------------
	
	public CGuiProductProductionSelector ParentSelector
	{
		get
		{
			return Parent as CGuiProductProductionSelector;
			
		}
	}
}
