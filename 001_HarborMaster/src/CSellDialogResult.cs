/*
 * Sell-dialog result that hands its parameters and OK flag straight to CDialogResult's
 * constructor.
 */
using UnityEngine;

public class CSellDialogResult : CDialogResult
{
    public CSellDialogResult(CSellDialogParams _DialogParams,
                            bool _Ok) :
    base(_DialogParams, _Ok) { }
}
