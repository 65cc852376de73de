/*
 * Shows an account-creation form with username, e-mail and password fields plus two checkboxes,
 * and reports the outcome through the delegate in its params. OnParams must run before OnStart,
 * which reads the prefilled values from those params, finds the scene's text and checkbox elements
 * and registers the three fields with one CGuiTextInput. Each OnUpdate feeds that input object and
 * tints the login button green once all three fields hold text and the terms box is ticked. The
 * login button or Return validates the fields and either shows per-field errors or builds a result
 * with loginPressed set; close or cancel removes the dialog and reports loginPressed false.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using HarborMaster;
using Dralavia.Plugins.Alvario;

public class CPortalCreateAccountDialog : CGuiLogicBase {
	/// <summary>
	/// Points at the dialog only between OnStart and OnEnd; it is null otherwise.
	/// </summary>
	public static CPortalCreateAccountDialog currentInstance = null;
	
	private Text m_TBUsername = null;
	private Text m_TBPassword = null;
	private Text m_TBMail = null;

	private Text m_TBUsernameError = null;
	private Text m_TBPasswordError = null;
	private Text m_TBMailError = null;

	/// <summary>
	/// Owns the three registered input fields; entered text is read through it, not from the Text
	/// elements directly.
	/// </summary>
	private CGuiTextInput m_textInput = null;

	// CheckBoxes & graphics
	private Button m_CheckBoxSavePassword = null;
	private Image m_CheckBoxSavePasswordGraphicObj = null;

	private Button m_CheckBoxGTC = null;
	private Image m_CheckBoxGTCGraphicObject = null;
	
	private Image m_LoginBtnImage = null;

	
	// Dialog params. (username, password, email, checkbox saveData)
	private CPortalCreateAccountDialogParams m_params;

	// Checkbox values
	private bool m_bCheckStoreData = false;
	/// <summary>
	/// Reset to false in every OnStart, whatever the params hold, so the terms box must be ticked
	/// again each time the dialog opens.
	/// </summary>
	private bool m_bCheckGTCAccepted = false;

	public CPortalCreateAccountDialog() {
		Scene = "LoginCreateAccountDialog";
	}

	
	public override void OnParams( CLogicParams _Params ) {
		// The as-cast gives null for any other params type, and OnStart then fails when it reads
		// m_params.
		m_params = _Params as CPortalCreateAccountDialogParams;
		base.OnParams (_Params);
	}
	
	
	public override void OnStart() {
		PopUp( "Panel" );
		base.OnStart();

		// finde die einzelnen Textfelder
		
		Text tbUsernameName = FindElement<Text>( "TbUsername", true );

		Text tbPasswordName = FindElement<Text>( "TbPassword", true );

		Text tbEmailName = FindElement<Text>( "TbEmail", true );

		// TB AGB
		Text tbAGB = FindElement<Text> ( "Tbaccepte", true );
		Text tbStoreData = FindElement<Text> ("TbStoreData", true);
		m_LoginBtnImage = FindElement<Image>( "LoginImage", true );
		// Only the store-data label is hidden; its checkbox button is still looked up and toggled
		// below.
		tbStoreData.gameObject.SetActive ( false );

		// finde nun die InputFields der Textobjekte
		m_TBUsername = tbUsernameName.gameObject.FindScript<Text>( "TbInputField", true );
		m_TBPassword = tbPasswordName.gameObject.FindScript<Text>( "TbInputField", true );
		m_TBMail = tbEmailName.gameObject.FindScript<Text>( "TbInputField", true );

		m_TBUsernameError = tbUsernameName.gameObject.FindScript<Text>( "TbError", true );
		m_TBPasswordError = tbPasswordName.gameObject.FindScript<Text>( "TbError", true );
		m_TBMailError = tbEmailName.gameObject.FindScript<Text>( "TbError", true );

		// Setup inputfield
		CGuiTextInputForm inputNameForm = new CGuiTextInputForm( m_TBUsername );
		CGuiTextInputForm inputMailForm = new CGuiTextInputForm( m_TBMail );
		inputMailForm.m_KeyboardType = TouchScreenKeyboardType.EmailAddress;
		CGuiTextInputForm inputPassForm = new CGuiTextInputForm ( m_TBPassword );
		inputPassForm.m_bEnableSecretString = true;
		// Username is the first form; mail and password are added after it.
		m_textInput = new CGuiTextInput( inputNameForm, /*useKeyboard*/ false );
		m_textInput.AddTextBox( inputMailForm );
		m_textInput.AddTextBox ( inputPassForm );
		m_textInput.SetInputText( m_TBUsername, m_params.username );
		m_textInput.SetInputText( m_TBMail, m_params.email );
		m_textInput.SetInputText( m_TBPassword, m_params.password );
	
		// CheckBox Values
		m_CheckBoxSavePassword = FindElement<Button> ("BtnImgCheckbox_StoreData", true);
		m_CheckBoxSavePasswordGraphicObj = m_CheckBoxSavePassword.gameObject.FindScript<Image>("imgCheck", true);
		m_bCheckStoreData = m_params.allowStoreData;
		m_CheckBoxSavePassword.Selected( m_bCheckStoreData );
		
		if(m_CheckBoxSavePasswordGraphicObj != null) {
			m_CheckBoxSavePasswordGraphicObj.gameObject.SetActive( m_bCheckStoreData );
		}
		
		m_CheckBoxGTC = FindElement<Button> ("BtnImgCheckbox_Accept");
		m_CheckBoxGTCGraphicObject = m_CheckBoxGTC.gameObject.FindScript<Image>("imgCheck", true );
		m_bCheckGTCAccepted = false;
		m_CheckBoxGTC.Selected( m_bCheckGTCAccepted );
		
		if(m_CheckBoxGTCGraphicObject != null) {
			m_CheckBoxGTCGraphicObject.gameObject.SetActive( m_bCheckGTCAccepted );
		}
		
		// Setup static instance pointer.
		currentInstance = this;

		// Runs after the error Text elements were found, since the error setters write to them.
		ClearErrorTexts();
	}

	public override void OnEnd () {
		currentInstance = null;
		base.OnEnd ();
	}
	
	public override void OnUpdate() {
		base.OnUpdate ();
		m_textInput.Update();

		// Return triggers the same validation as the login button, once per key press.
		if( Input.GetKeyDown( KeyCode.Return) ) {
			acceptInput();
		}

		// Checks the same three fields acceptInput needs, plus the terms box; the store-data box
		// plays no part.
		if( m_textInput.GetInputText( m_TBUsername, true ).Length > 0 
		    && m_textInput.GetInputText( m_TBPassword, true ).Length > 0
		    && m_textInput.GetInputText( m_TBMail, true ).Length > 0
		    && m_bCheckGTCAccepted == true // m_bCheckStoreData can be 0 etc ..
		  )
		{
			// Green marks a form that looks complete; acceptInput still rejects spaces and an
			// e-mail without the @ sign.
			m_LoginBtnImage.color = new Color ( 0f, 0.56f, 0f );

		}
		else
		{
			m_LoginBtnImage.color = Color.white;
		}
	}


	public string UsernameError {
		get { return m_TBUsernameError.text;}
		set 
		{ 
			// Both null and the literal text "null" clear the message, so a missing error value
			// shows nothing.
			if(value == null || value == "null") 
			{
				m_TBUsernameError.text = string.Empty;
			}
			else
			{
				m_TBUsernameError.text = value;
			}
		}
	}
	
	public string PasswordError {
		get{ return m_TBPasswordError.text; }
		set
		{ 
			if(value == null || value == "null") 
			{
				m_TBPasswordError.text = string.Empty;
			}
			else
			{
				m_TBPasswordError.text = value;
			}
		}
	}
	
	public string MailError { 
		get{ return m_TBMailError.text; }
		set 
		{ 
			if(value == null || value == "null") 
			{
				m_TBMailError.text = string.Empty;
			}
			else
			{
				m_TBMailError.text = value;
			}
		}
	}
	
	/// <summary>
	/// Assigning empty strings goes through the setters, which store them unchanged.
	/// </summary>
	public void ClearErrorTexts () {
		UsernameError = string.Empty;
		PasswordError = string.Empty;
		MailError = string.Empty;
	}

	public override void OnUGuiButtonReleased( Selectable _Button, string _EventIdentifier ) {
		base.OnUGuiButtonReleased( _Button, _EventIdentifier );

		// Identifiers are matched in order and each branch returns, so one release triggers at
		// most one action.
		if( _EventIdentifier == "BtnLogin" ) {
			// validate
			acceptInput();
			return;
		}

		if( _EventIdentifier == "BtnClose" || _EventIdentifier == "BtnCancel" ) {
			// cancel
			abortDialog();
			return;
		}

		if( _EventIdentifier == "BtnImg_Username_InputField" ) {
			m_textInput.ChangeInputObject( m_TBUsername );
			return;
		}

		if( _EventIdentifier == "BtnImg_Password_InputField" ) {
			m_textInput.ChangeInputObject( m_TBPassword );
			return;
		}

		if( _EventIdentifier == "BtnImg_Email_InputField" ) {
			m_textInput.ChangeInputObject( m_TBMail );
			return;
		}

		// Tapping the label text toggles the box just like the button itself; the check graphic
		// follows the new value.
		if( _EventIdentifier == "BtnImgCheckbox_Accept" || _EventIdentifier == "Tbaccepte" ) {
			m_bCheckGTCAccepted = !m_bCheckGTCAccepted;
			m_CheckBoxGTC.Selected( m_bCheckGTCAccepted );
			if(m_CheckBoxGTCGraphicObject != null) {
				m_CheckBoxGTCGraphicObject.gameObject.SetActive( m_bCheckGTCAccepted );
			}
			return;
		}

		if( _EventIdentifier == "BtnImgCheckbox_StoreData" ) {
			m_bCheckStoreData = !m_bCheckStoreData;
			m_CheckBoxSavePassword.Selected( m_bCheckStoreData );
			if(m_CheckBoxSavePasswordGraphicObj != null) {
				m_CheckBoxSavePasswordGraphicObj.gameObject.SetActive( m_bCheckStoreData );
			}
			return;
		}

		// Both link buttons read their URL from the config fetched at click time.
		if( _EventIdentifier == "BtnTbAGB" ) {
			CSollafenConfig config = CSollafenManager.Instance.GetSollafenConfig();
			CExternalInterfaceManager.Instance.OpenUrl( config.urlTos );
			return;
		}

		if( _EventIdentifier == "BtnTbDatenschutz" ) {
			CSollafenConfig config = CSollafenManager.Instance.GetSollafenConfig();
			CExternalInterfaceManager.Instance.OpenUrl( config.urlPrivacy );
			return;
		}


	}

	private void abortDialog () {
		CDralaviaDebug.Log("CPortalCreateAccountDialog: Aborted.");
		// The dialog is removed before the result delegate runs, so the callback sees it already
		// gone.
		CLogicManager.Instance.RemoveLogic( this );		

		CPortalCreateAccountDialogResult result = new CPortalCreateAccountDialogResult();
		result.loginPressed = false;
		this.Result = result;

		if( m_params.delegateDialogResult != null && m_params.delegateDialogResult.Valid ) {			
			m_params.delegateDialogResult.Invoke( (CPortalCreateAccountDialogResult) Result );
		}
	}

	private void acceptInput () {
		CDralaviaDebug.Log ("CPortalCreateAccountDialog: Login pressed.");

		// Old messages are cleared first so that only the current failures are shown.
		ClearErrorTexts();

		string username = m_textInput.GetInputText( m_TBUsername );
		string password = m_textInput.GetInputText( m_TBPassword );
		string email = m_textInput.GetInputText( m_TBMail );

		CDralaviaDebug.Log("m_bCheckStoreData " + m_bCheckStoreData + " mail " + email + " name " + username);

		// validate input
		bool bInputInvalid = false;
		
		// Username invalid: Empty or contains spaces.
		if (string.IsNullOrEmpty(username) || username.Contains(" ")) {
			UsernameError = CDralaviaLocaManager.GetInstance().Get( CDralaviaLocaManagerStringTable.STRINGID_HOMETOWNNAMEINVALID );
			bInputInvalid = true;
		}
		
		// Password invalid: Empty or contains spaces.
		if (string.IsNullOrEmpty(password) || password.Contains(" ")) {
			PasswordError = CDralaviaLocaManager.GetInstance().Get( CDralaviaLocaManagerStringTable.STRINGID_PASSWORDINVALID );
			bInputInvalid = true;
		}
		
		// Email invalid: Empty, contains spaces or does not contain "@".
		if (string.IsNullOrEmpty(email) || email.Contains(" ") || !email.Contains("@")) {
			MailError = CDralaviaLocaManager.GetInstance().Get( CDralaviaLocaManagerStringTable.STRINGID_MAILADRESSINVALID );
			bInputInvalid = true;
		}

		// All three checks run before this return, so every bad field gets its message at once.
		// Example: username "sea dog" fails on the space and e-mail "mail" on the missing @; both
		// messages show and nothing else happens.
		if (bInputInvalid) { // username, password or email has zero length OR contains spaces. or mail doesnt contain @
			return;
		}
		
		// AGB was not accepted by user! dont allow login.
		if (!m_bCheckGTCAccepted) {
			// Terms are checked only after the fields pass; the refusal appears as a separate
			// exclusive dialog and the form stays open.
			CDialogParams createAccErrorDialog = new CDialogParams("CreateAccountErrorDialog", 10000,
											CDralaviaLocaManagerStringTable.STRINGID_PORTAL_CREATEACCERROR_MUSTAGREEAGB,
											GameServices.Instance.GameServiceTitle);
			CLogicManager.Instance.AddLogicExclusive<CDialog>( createAccErrorDialog );
			return;
		}

		// On success the dialog stays in place; the delegate receives the entered values and the
		// store-data choice.
		CPortalCreateAccountDialogResult result = new CPortalCreateAccountDialogResult();
		result.loginPressed = true;
		result.allowStoreData = m_bCheckStoreData;
		result.email = email;
		result.username = username;
		result.password = password;
		
		this.Result = result;
		if( m_params.delegateDialogResult != null && m_params.delegateDialogResult.Valid ) {
			m_params.delegateDialogResult.Invoke( (CPortalCreateAccountDialogResult) Result );
		}
	}
}
