/*
 * Panel for a free production slot; its button asks the building to buy the slot by its UID, and
 * during init it can become the quick-link target.
 */
using UnityEngine;
using UnityEngine.UI;


public class CGuiProductProductionPanelBuy : CGuiProductProductionPanelBase
{
	protected override void OnInitGuiElements()
	{
		base.OnInitGuiElements();
		Button btn_Slot = FindElement<Button>("btn_Slot", true);
		btn_Slot.onClick.AddListener(OnBuyButtonClicked);

		// Quicklink
		CBuildingInfoMenu parentBuildingInfoMenu = this.GuiLogic as CBuildingInfoMenu;
		if (parentBuildingInfoMenu != null)
		{
			// Only an entry with no product id takes a pending BUY_PRODUCER link, and setting
			// RESOLVED keeps any later Buy panel from taking it too.
			if ((ParentEntry.InternalProductId == -1) && (parentBuildingInfoMenu.QuickLinkProductInfo.toResolve == CEntityBuildingFactory.CAN_PRODUCE_RESULT.BUY_PRODUCER))
			{
				CQuickLinkHandler.Instance.InitTarget(btn_Slot);
				CQuickLinkHandler.Instance.SetAutoHide(true);
                parentBuildingInfoMenu.QuickLinkProductInfo.toResolve = CEntityBuildingFactory.CAN_PRODUCE_RESULT.RESOLVED;
			}
		}
    }

    private void OnBuyButtonClicked()
    {
		// The quick-link highlight is cleared before the purchase request is sent.
		CQuickLinkHandler.Instance.ClearTarget();
		CEntityBuilding selectedBuilding = ParentEntry.ParentSelector.ParentComponent.building;
		selectedBuilding.TryBuySlot(ParentEntry.Slot.UID, OnSlotBuyComplete);
    }

	// Delegates ----------------------------------
	private void OnSlotBuyComplete(bool _success)
	{

	}
}
