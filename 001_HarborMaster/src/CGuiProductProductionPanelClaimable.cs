/*
 * Panel for finished production that waits to be claimed. It shows the product icon from the
 * building's product info, and its button claims through the entry's producer. It can also become
 * a quick-link target.
 */
using UnityEngine;
using UnityEngine.UI;

public class CGuiProductProductionPanelClaimable : CGuiProductProductionPanelBase
{
	protected override void OnInitGuiElements()
	{
		base.OnInitGuiElements();

		CTexNameLocaInfo productInfo = ParentEntry.ParentSelector.ParentComponent.FactoryBuilding.GetProductInfo(ParentEntry.InternalProductId);

        // Add Spites
        Image productIconImage = FindElement<Image>("img_product", true);
        productIconImage.sprite = CWishSpriteInfo.Instance.GetSpriteByName(productInfo.iconName);

		Button button = FindElement<Button>("btn_claim", true);
		button.onClick.AddListener(OnClaimButtonClicked);

		// Quicklink
		CBuildingInfoMenu parentBuildingInfoMenu = this.GuiLogic as CBuildingInfoMenu;
		if (parentBuildingInfoMenu != null)
		{
			// Product Enabled
			if ((parentBuildingInfoMenu.QuickLinkProductInfo.internalProductId == ParentEntry.InternalProductId) && (parentBuildingInfoMenu.QuickLinkProductInfo.toResolve == CEntityBuildingFactory.CAN_PRODUCE_RESULT.IS_CLAIMABLE))
			{
				CQuickLinkHandler.Instance.InitTarget(button);
				CQuickLinkHandler.Instance.SetAutoHide(true);
				parentBuildingInfoMenu.QuickLinkProductInfo.toResolve = CEntityBuildingFactory.CAN_PRODUCE_RESULT.RESOLVED;
			}
			// Any other product
			else if ((parentBuildingInfoMenu.QuickLinkProductInfo.internalProductId != ParentEntry.InternalProductId) && (parentBuildingInfoMenu.QuickLinkProductInfo.toResolve == CEntityBuildingFactory.CAN_PRODUCE_RESULT.ACCELERATE_PRODUCER))
			{
				CQuickLinkHandler.Instance.InitTarget(button);
				CQuickLinkHandler.Instance.SetAutoHide(true);
				// Can resolve multiple Products
			}
		}
	}

	protected override void OnDeinitGuiElements()
	{
		base.OnDeinitGuiElements();
	}
	
	private void OnClaimButtonClicked()
	{
		ParentEntry.Producer.TryClaim();
	}
}
