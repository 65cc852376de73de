/*
 * Styles a HUD message box can take: plain, quest hint or error.
 */
using UnityEngine;
using Dralavia;

public enum MessageHUDStyle
{
	MessageBox,
	MessageBoxQuestHint,
	MessageBoxError
}
