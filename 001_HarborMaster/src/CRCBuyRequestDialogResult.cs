/*
 * Outcome of CRCBuyRequestDialog, with the caller's identifier and userData echoed back.
 */
using UnityEngine;

public class CRCBuyRequestDialogResult : CLogicResult 
{
    public string identifier;
    public bool yesPressed;
    public int rcPrice;
    public object userData;
}
