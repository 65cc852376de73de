/*
 * A level-up dialog variant that only swaps in its own scene.
 */
using UnityEngine;

public class CFPLevelupDialog : CLevelupDialog
{
	public CFPLevelupDialog()
	{
		Scene = "DialogLevelUpFriends";
	}
}
