using System;

using UnityEngine;
using UnityEngine.UI;
using Dralavia.Plugins.Alvario;

using HarborMaster;


using Random = UnityEngine.Random;


public class CTitleScreen : CGuiLogicBase
{
    public CTitleScreen()
        : base()
    {
        // Shown as the "TitleScreen" scene and not as a popup.
        Scene = "TitleScreen";

        IsPopup = false;
    }

    /// <summary>
    /// Called when this object has been started
    /// </summary>
    public override void OnStart()
    {
        base.OnStart();

        CLoadingScreen.currentInstance.Hide();
    }

    /// <summary>
    /// Called when the game object is destroyed
    /// </summary>
    public override void OnEnd()
    {
        base.OnEnd();
    }

    /// <summary>
    /// The update function is called once per frame
    /// </summary>
    public override void OnUpdate()
    {
    }

    public override void OnUGuiButtonPressed(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonPressed(_Button, _EventIdentifier);

        CDralaviaDebug.Log("OnUGuiButtonPressed");
    }

    public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);

        // Buttons act on release, matched by their event identifier string.
        if (_EventIdentifier == "BtnLogin")
        {
            ShowLoginDialog();
        }
        else if (_EventIdentifier == "BtnPlayAnon")
        {
            CAudioManager.Instance.Play("sfx_me_button_start");
            PlayAnonymously();
        }
    }

    // Login helper functions

    private void PlayAnonymously()
    {
        // Ensure the anonymous credentials are loaded and verify that its ok to store the login info
        CLoginDataManager.Instance.GetOrCreateDeviceId();

        // Mark this one as anonymous login
        CLoginDataManager.Instance.lastLogin = CLoginDataManager.ELastLogin.ANON;

        // Ensure not logged into the portal
        CSollafenManager.Instance.Logout();

        CLoadupManager.Instance.PerformRequestServiceLocation();
    }

  private void ShowLoginDialog()
  {
    // Open the login dialog with the current login data from save game
    CPortalLoginDialogParams loginParams = new CPortalLoginDialogParams();

    loginParams.username = CLoginDataManager.Instance.portalUsername;
    loginParams.allowStoreData = CLoginDataManager.Instance.storingLoginDataAllowed;

    // Only use the password from program if is allowed to be stored
    if (CLoginDataManager.Instance.storingLoginDataAllowed == true)
    {
      loginParams.password = CLoginDataManager.Instance.portalPassword;
    }

    // The result is handled by OnPortalLoginDialogResult once the dialog closes.
    loginParams.delegateDialogResult += OnPortalLoginDialogResult;

    CLogicManager.Instance.AddLogic<CPortalLoginDialog>(loginParams);
  }

  private void OnPortalLoginDialogResult(CPortalLoginDialogResult _result)
  {
    if (_result.loginPressed == true)
    {
      CAudioManager.Instance.Play("sfx_me_button_start");

      // Makes sure a device id is stored along with the portal credentials.
      CLoginDataManager.Instance.deviceId = CLoginDataManager.Instance.GetOrCreateDeviceId();
      CLoginDataManager.Instance.storingLoginDataAllowed = _result.allowStoreData;
      CLoginDataManager.Instance.portalUsername = _result.username;
      CLoginDataManager.Instance.portalPassword = _result.password;
      CLoginDataManager.Instance.StoreLoginDataIfAllowed();

      // Never mark one as logged in here since the actual call might fail
      CLoginDataManager.Instance.lastLogin = CLoginDataManager.ELastLogin.NONE;

      CLoadupManager.Instance.PerformPortalLogin();
    }
    else
    {
      // Inform login manager on the storing setting
      if (_result.allowStoreData == false)
      {
        CLoginDataManager.Instance.storingLoginDataAllowed = false;
      }
    }
  }
}
