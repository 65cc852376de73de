/*
 * Result of the password dialog: whether it was confirmed and the password entered.
 */
using UnityEngine;

public class CPasswordConfirmDialogResult : CLogicResult
{
	public string passwordEntered;
	public bool yesPressed;
}
