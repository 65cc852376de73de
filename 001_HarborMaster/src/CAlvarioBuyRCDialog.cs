/*
 * Dialog type whose constructor only sets its Scene to "AlvarioBuyRCDialog".
 */
using UnityEngine;

class CAlvarioBuyRCDialog : CDialog
{
    public CAlvarioBuyRCDialog()
    {
        Scene = "AlvarioBuyRCDialog";
    }
}
