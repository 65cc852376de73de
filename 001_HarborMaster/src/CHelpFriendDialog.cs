/*
 * A dialog that only sets its scene to "HelpFriendDialog".
 */
using UnityEngine;
using Dralavia;
using HarborMaster;

public class CHelpFriendDialog : CDialog
{
    public CHelpFriendDialog()
    {
        Scene = "HelpFriendDialog";
    }
}
