/*
 * Outcome of CInputDialog: the caller's identifier echoed back, the entered text and a cancel
 * flag.
 */
using UnityEngine;

public class CInputDialogResult : CLogicResult
{
	public string identifier;
	public string input;
    public bool canceledInput;
}
