/*
 * Holds only public fields and no methods; ProductId starts as an empty string, unlike
 * FormattedPrice, which starts null.
 */
using UnityEngine;

public class CProduct
{
	public string ProductId = string.Empty;
	public int Id;
	public int TextLocaId;
	public int SubtitleLocaId;
	public int SpecialLocaId;
	public float CashValue;
	public int PremiumCoins;
	public bool isValidated;

    public string FormattedPrice;
}
