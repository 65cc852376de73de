/*
 * Panel for an empty personal slot; during element init it registers its background and buy
 * buttons with the first GUI screen's callback receiver.
 */
using UnityEngine;
using UnityEngine.UI;

class CGuiPersonalPanelFree : CGuiLogicComponent
{
	protected override void OnInitGuiElements()
	{
		base.OnInitGuiElements();
		Button buttonBackground = FindElement<Button>("Background", true);
		GuiLogic.GuiScreens[0].SetupCallbackReceiver(buttonBackground);

		Button buyButton = FindElement<Button>("btn_Buy", true);
		GuiLogic.GuiScreens[0].SetupCallbackReceiver(buyButton);
	}

	protected override void OnActivate()
	{
		base.OnActivate();
	}
}
