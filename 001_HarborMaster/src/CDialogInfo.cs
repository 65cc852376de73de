/*
 * An info dialog that only selects the DialogInfo scene; all behaviour comes from CDialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class CDialogInfo : CDialog
{
    public CDialogInfo()
    {
        Scene = "DialogInfo";
    }
}
