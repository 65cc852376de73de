/*
 * Draws the win chance bar for a setup: UpdateVisuals asks the link for its win chance data,
 * prints the total as a rounded percent and sets three fill images to cumulative sums of the base,
 * bonus and item shares.
 */
using Dralavia;
using UnityEngine;
using UnityEngine.UI;

public class CExhibitionWinChanceBarComponent
	: CGuiLogicComponent
{
	private CExhibitionSetupData m_SetupData;

	private Image m_imgFillBase;
	private Image m_imgFillBonus;
	private Image m_imgFillItems;
	private Text m_txtPercent;

	public CExhibitionWinChanceBarComponent(CExhibitionSetupData _SetupData)
		: base()
	{
		m_SetupData = _SetupData;
	}

	protected override void OnInitGuiElements()
	{
		base.OnInitGuiElements();

		m_imgFillBase = FindElement<Image>("Fill_Base");
		m_imgFillBonus = FindElement<Image>("Fill_Bonus");
		m_imgFillItems = FindElement<Image>("Fill_Items");
		m_txtPercent = FindElement<Text>("Percent");
	}

	public void UpdateVisuals()
	{
		HorseFarm.Exhibitions.CExhibitionWinChanceData chanceData = m_SetupData.ExhibitionLink.CalculateWinChance();

		// With base 0.4, bonus 0.1, items 0.15 and a total of 0.65, the text reads "65%" and the
		// fills are 0.4, 0.5 and 0.65.
		float percentFloat = chanceData.GetTotalChance() * 100f;
		string percentStr = Mathf.RoundToInt(percentFloat) + "%";
		m_txtPercent.text = percentStr;

		m_imgFillBase.fillAmount = chanceData.GetBaseChance();
		m_imgFillBonus.fillAmount = chanceData.GetBaseChance() + chanceData.GetBonusChance();
		m_imgFillItems.fillAmount = chanceData.GetBaseChance() + chanceData.GetBonusChance() + chanceData.GetItemsChance();
	}
}
