/*
 * Shows a login panel with username and password fields and a store-data checkbox, then reports
 * the user's choice back through a callback. The parameters object arrives in OnParams, and
 * OnStart reads it to prefill the fields, so it must be set before the dialog starts. Both fields
 * share one CGuiTextInput, which OnUpdate drives each frame; clicking a field's button switches
 * which box receives typing. Login and close both build a CPortalLoginDialogResult and store it in
 * Result. They then remove the dialog from the logic manager and only after that invoke the
 * caller's delegate, if it is set and valid.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;

using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CPortalLoginDialog : CGuiLogicBase
{
    private Text             m_TBUsername;
    private Text             m_TBPassword;
    private Button           m_CheckBox;
    private UIBehaviour      m_CheckBoxObj;
    private CGuiTextInput    m_textInput  = null;

    /// <summary>
    /// Set in OnParams; OnStart and both closing paths dereference it, so the dialog needs a
    /// CPortalLoginDialogParams before it starts.
    /// </summary>
    private CPortalLoginDialogParams     m_params;

    public CPortalLoginDialog()
    {
        Scene = "LoginDialog";
    }

    public override void OnParams(CLogicParams _Params)
    {
        // A params object of any other type gives null here, and the prefill in OnStart then fails
        // when it reads username and password.
        m_params = _Params as CPortalLoginDialogParams;
        base.OnParams(_Params);
    }

    public override void OnStart()
    {
        PopUp("Panel");
        base.OnStart();
        
        Text TbUsername   = FindElement<Text>("TbUsername", true);
        Text TbPassword   = FindElement<Text>("TbPassword", true);
        Text TbStoreData  = FindElement<Text>("TbStoreData", true);

        // The store-data label is hidden; only the checkbox state is carried into the result.
        TbStoreData.gameObject.SetActive(false);

        // The Text that receives typing is the child named TbInputField under each labelled
        // element, and these two objects are what the text input later addresses by reference.
        m_TBUsername = CUnityUtils.FindScript<Text>(TbUsername.gameObject, "TbInputField", true);
        m_TBPassword = CUnityUtils.FindScript<Text>(TbPassword.gameObject, "TbInputField", true);
      
        CGuiTextInputForm GuiTextUsername = new CGuiTextInputForm(m_TBUsername);
        // Both boxes go into one CGuiTextInput; the password form is flagged so its text is shown
        // as a secret string.
        m_textInput = new CGuiTextInput(GuiTextUsername, false);

        CGuiTextInputForm GuiTextPassword = new CGuiTextInputForm(m_TBPassword);
        GuiTextPassword.m_bEnableSecretString = true;
        m_textInput.AddTextBox(GuiTextPassword);

        m_textInput.SetInputText(m_TBUsername, m_params.username);
        m_textInput.SetInputText(m_TBPassword, m_params.password);

        m_CheckBox = FindElement("BtnImgCheckbox", true) as Button;
        m_CheckBoxObj = FindElement("imgCheck", true);
        // The checkbox starts selected, so closing without touching it reports allowStoreData as
        // true.
        m_CheckBox.Selected(true);
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (m_textInput != null)
        {
            m_textInput.Update();
        }
        // Enter submits the same way as the login button, once on each frame the key goes down.
        if (Input.GetKeyDown(KeyCode.Return))//Return
        {
            acceptInput();
        }
    }

    public override void OnUGuiButtonReleased(UnityEngine.UI.Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);
        if (_EventIdentifier == "BtnLogin")
        {
            acceptInput();
        }
        else if (_EventIdentifier == "BtnClose")
        {
            abortDialog();
        }
        else if (_EventIdentifier == "BtnImg_Username_InputField")
        {
            m_textInput.ChangeInputObject(m_TBUsername);
        }
        else if (_EventIdentifier == "BtnImg_Password_InputField")
        {
            m_textInput.ChangeInputObject(m_TBPassword);
        }
        else if (_EventIdentifier == "BtnImgCheckbox")
        {
            // Toggles the selection and shows the check image only while it is selected; this
            // Selected state is what both result paths report as allowStoreData.
            m_CheckBox.Selected(!m_CheckBox.Selected());
            m_CheckBoxObj.gameObject.SetActive(m_CheckBox.Selected());
        }
        else if (_EventIdentifier == "BtnTbForgot")
        {
            Dralavia.Plugins.Alvario.CSollafenConfig config = Dralavia.Plugins.Alvario.CSollafenManager.Instance.GetSollafenConfig();
            // Platform id 0 opens the configured password-resend page; any other platform opens a
            // support reports page built from the config, e.g. urlSupport "S", language "en" and
            // game id "7" give "S/en/reports/7?isApp=1".
            if (CRGlobals.GetPlatformId() == 0)
            {
                HarborMaster.CExternalInterfaceManager.Instance.OpenUrl(config.urlPasswordResend);
            }
            else
            {
                string _paymentGameId = Dralavia.Plugins.Alvario.CSollafenManager.Instance.GetSollafenConfig().paymentGameId;
                HarborMaster.CExternalInterfaceManager.Instance.OpenUrl(config.urlSupport + "/" + config.language + "/reports/" + _paymentGameId + "?isApp=1");
            }
        }
    }

    private void abortDialog()
    {
        CDralaviaDebug.Log("CPortalLoginDialog: Aborted.");
        CPortalLoginDialogResult  _resultLogic = new CPortalLoginDialogResult();
        _resultLogic.loginPressed = false;
        // An aborted dialog still reports the checkbox state, while username and password stay
        // unset.
        _resultLogic.allowStoreData = m_CheckBox.Selected();
        Result = _resultLogic;

        // The dialog is removed before the callback runs, so the callback sees it already gone
        // from the logic manager.
        CLogicManager.Instance.RemoveLogic(this);

        if (m_params.delegateDialogResult != null &&
            m_params.delegateDialogResult.Valid)
            m_params.delegateDialogResult.Invoke((CPortalLoginDialogResult)Result);
    }

    private void acceptInput()
    {
        CDralaviaDebug.Log("CPortalLoginDialog: Login pressed.");

        // OnStart creates m_textInput, so Enter or the login button before start ends here with
        // only a log entry.
        if (m_textInput == null)
        {
            CDralaviaDebug.Log("text input objects invalid!");
            return;
        }

        string  _inputUsername = m_textInput.GetInputText(m_TBUsername, true);
        string  _inputPassword = m_textInput.GetInputText(m_TBPassword, true);

        // An empty username or password only logs and returns, leaving the dialog open with no
        // result and no callback.
        if (string.IsNullOrEmpty(_inputUsername))
        {
            CDralaviaDebug.Log("InputUsername missing!");
            return;
        }
        if (string.IsNullOrEmpty(_inputPassword))
        {
            CDralaviaDebug.Log("InputPasswort missing!");
            return;
        }

        CPortalLoginDialogResult _resultLogic = new CPortalLoginDialogResult();
        _resultLogic.allowStoreData = m_CheckBox.Selected();
        _resultLogic.loginPressed = true;
        _resultLogic.username = _inputUsername;
        _resultLogic.password = _inputPassword;
        Result = _resultLogic;

        CLogicManager.Instance.RemoveLogic(this);

        if (m_params.delegateDialogResult != null &&
            m_params.delegateDialogResult.Valid)
            m_params.delegateDialogResult.Invoke((CPortalLoginDialogResult)Result);
    }
}

public class CPortalLoginDialogParams : CLogicParams
{
    /// <summary>
    /// Called when the dialog closes by login or close; loginPressed in the result tells the two
    /// apart.
    /// </summary>
    public CDralaviaGenericDelegate<Action<CPortalLoginDialogResult>> delegateDialogResult = null;

    /// <summary>
    /// Prefill values for the two boxes; they default to empty, so the dialog starts blank when the
    /// caller sets nothing.
    /// </summary>
    public string               username = string.Empty;
    public string               password = string.Empty;
    public bool                 allowStoreData = false;
}

public class CPortalLoginDialogResult : CLogicResult
{
    /// <summary>
    /// username and password are filled only when loginPressed is true.
    /// </summary>
    public bool  loginPressed = false;
    public bool  allowStoreData = false;
    public string username;
    public string password;
}
