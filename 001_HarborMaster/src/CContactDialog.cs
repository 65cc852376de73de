/*
 * Dialog logic for the Impressum scene. It disables the tutorial GUI logic, if present, while the
 * dialog is open and re-enables it when the dialog ends. Button events have their "Impressum_"
 * prefix removed. The close button removes the logic, and the other buttons open the terms,
 * privacy, imprint or support URL read from the config at click time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Dralavia.Plugins.Alvario;

public class CContactDialog : CGuiLogicBase 
{
	public CContactDialog()
	{
		Scene = "Impressum";
	}

	public override void OnStart()
	{
		base.OnStart();
		CTutorialGUI logic = CLogicManager.Instance.GetLogic<CTutorialGUI>();
		if (logic != null)
			logic.Enabled = false;
	}
	public override void OnEnd()
	{
		base.OnEnd();
		CTutorialGUI logic = CLogicManager.Instance.GetLogic<CTutorialGUI>();
		if (logic != null)
			logic.Enabled = true;
	}

	public override void OnUGuiButtonReleased( Selectable _Button, string _EventIdentifier)
	{
		// Replace strips every occurrence of the prefix, so "Impressum_BtnClose" and "BtnClose"
		// both match the close case.
		_EventIdentifier = _EventIdentifier.Replace("Impressum_", string.Empty);
		if (_EventIdentifier == "BtnClose")
			CLogicManager.Instance.RemoveLogic( this );
		else if (_EventIdentifier == "AGB")
		{
			CSollafenConfig config = CSollafenManager.Instance.GetSollafenConfig();

			HarborMaster.CExternalInterfaceManager.Instance.OpenUrl( config.urlTos );
		}
		else if (_EventIdentifier == "Privacy")
		{
			CSollafenConfig config = CSollafenManager.Instance.GetSollafenConfig();

			HarborMaster.CExternalInterfaceManager.Instance.OpenUrl( config.urlPrivacy );
		}
		else if (_EventIdentifier == "Imprint")
		{
			CSollafenConfig config = CSollafenManager.Instance.GetSollafenConfig();

			HarborMaster.CExternalInterfaceManager.Instance.OpenUrl( config.urlImprint );
		}
		else if (_EventIdentifier == "Help")
		{
			CSollafenConfig config = CSollafenManager.Instance.GetSollafenConfig();

			HarborMaster.CExternalInterfaceManager.Instance.OpenUrl( config.urlSupport );
		}
	}
}
