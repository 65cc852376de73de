/*
 * Registers each child Button, inactive ones included, with the screen when the element is added
 * to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CGuiInsceneButtons : COverheadElement
{
	public override void OnAddToGui( CUGuiScreen _Screen )
	{
		Button[] aButtons = this.GetComponentsInChildren<Button>( true );
		for( int i = 0; i < aButtons.Length; ++i )
		{
			_Screen.SetupCallbackReceiver( aButtons[i] );
		}
	}
}
