/*
 * Result of the RC-to-VC dialog, holding the choice and the traded amounts.
 */
using UnityEngine;

public class CTradeRCToVCDialogResult : CLogicResult
{
	public string 	identifier;
	public bool 	yesPressed;
	public int		rcAmount;
	public int		vcAmount;
}
