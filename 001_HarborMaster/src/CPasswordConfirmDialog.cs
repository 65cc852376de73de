/*
 * Runs a password-entry dialog. OnStart sets up the text input, and OnUpdate enables the delete
 * button only while the input is non-empty and accepts on Return. Button releases accept, focus
 * the input or abort. Accepting and aborting both build a CPasswordConfirmDialogResult, remove the
 * dialog, then call the delegate from the params if it is valid. OnRemove clears that delegate.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using HarborMaster;

/// <summary>
/// Dialog asking the user to confirm an action by entering a password
/// </summary>
public class CPasswordConfirmDialog : CGuiLogicBase
{
	//////////////////////////////////////////////////////////////////////////
	// protected member vars
	//////////////////////////////////////////////////////////////////////////
	protected CPasswordConfirmDialogParams m_params = null;
	//////////////////////////////////////////////////////////////////////////
	// private member vars
	//////////////////////////////////////////////////////////////////////////
	private Text m_TBDelete;
	private Button m_BtnDelete;
	private CGuiTextInput m_textInput;
	//////////////////////////////////////////////////////////////////////////
	// public methods
	//////////////////////////////////////////////////////////////////////////
	// Standard constructor.
	//////////////////////////////////////////////////////////////////////////
	public CPasswordConfirmDialog()
	{
		Scene = "PasswordConfirmDialog";
	}
	//////////////////////////////////////////////////////////////////////////
	public override void OnParams( CLogicParams _Params )
	{
		// The params are stored before the base call; a params object of the wrong type leaves
		// m_params null, which OnStart asserts against.
		m_params = _Params as CPasswordConfirmDialogParams;

		base.OnParams( _Params );
	}
	//////////////////////////////////////////////////////////////////////////
	public override void OnStart()
	{
		PopUp( "dialogBG" );
		base.OnStart();

		CDralaviaDebug.Assert( m_params != null );

		m_TBDelete = FindElement<Text>( "TbInputField", true );
		m_BtnDelete = FindElement<Button>( "BtnDelete", true );

		CGuiTextInputForm nameInputForm = new CGuiTextInputForm(m_TBDelete);
		nameInputForm.m_bEnableSecretString = true;
		m_textInput = new CGuiTextInput(nameInputForm, false);
		// The input starts empty, so the first update disables the delete button.
		m_textInput.SetInputText(m_TBDelete, "");
	}
	//////////////////////////////////////////////////////////////////////////
	public override CLogicResult OnRemove()
	{
		if (m_params.delegateDialogResult != null)
			m_params.delegateDialogResult.Clear();

		return base.OnRemove();
	}
	//////////////////////////////////////////////////////////////////////////
	public override void OnUpdate()
	{
		base.OnUpdate();

		if (m_textInput != null)
			m_textInput.Update();


		// Checked every frame, so the button's interactable state follows the text as it is typed
		// or deleted; Return accepts only while the input is non-empty.
		if (IsValidInput(GetInputText()))
		{
			if (m_BtnDelete.interactable == false)
			{
				m_BtnDelete.interactable = true;
			}

			if (Input.GetKeyDown(KeyCode.Return))
			{
				acceptInput();
			}
		}
		else
		{
			if (m_BtnDelete.interactable == true)
			{
				m_BtnDelete.interactable = false;
			}
		}
	}
	//////////////////////////////////////////////////////////////////////////
	private bool IsValidInput(string _Input)
	{
		// An input counts as valid when it has at least one character.
		return GetInputText().Length > 0;
	}
	//////////////////////////////////////////////////////////////////////////
	private string GetInputText()
	{
		return m_textInput.GetInputText(m_TBDelete, true);
	}
	//////////////////////////////////////////////////////////////////////////
	public override void OnUGuiButtonReleased( Selectable _Button, string _EventIdentifier )
	{
		base.OnUGuiButtonReleased( _Button, _EventIdentifier );

		// BtnDelete accepts only non-empty input, matching the check in OnUpdate.
		if( _EventIdentifier == "BtnDelete" )
		{
			if( IsValidInput( GetInputText() ) )
			{
				acceptInput();
			}
		}
		else if (_EventIdentifier == "BG_InputField")
		{
			// Tapping the field background moves text input to this field.
			m_textInput.ChangeInputObject(m_TBDelete);
		}
		else if (_EventIdentifier == "BtnClose" || _EventIdentifier == "BtnBGClose")
		{
			abortDialog();
		}
	}

	private void acceptInput()
	{
		CDralaviaDebug.Log("PasswordConfirmDialog: AcceptInput.");

		if (m_textInput == null)
		{
			CDralaviaDebug.Log("text input objects invalid!");
			return;
		}

		string inputPass = m_textInput.GetInputText(m_TBDelete);

		// Empty input logs and returns, leaving the dialog open with no result set.
		if (String.IsNullOrEmpty(inputPass))
		{
			CDralaviaDebug.Log("InputPasswort missing!");
			return;
		}

		// The accept result is yesPressed true plus the entered text; abort sets false and an
		// empty string.
		CPasswordConfirmDialogResult outputResult = new CPasswordConfirmDialogResult();
		outputResult.yesPressed = true;
		outputResult.passwordEntered = inputPass;
		Result = outputResult;

		// The dialog is removed before the callback runs, and the callback runs only if the
		// delegate exists and reports Valid.
		CLogicManager.Instance.RemoveLogic( this );
		if (m_params.delegateDialogResult != null && m_params.delegateDialogResult.Valid)
		{
			m_params.delegateDialogResult.Invoke((CPasswordConfirmDialogResult)Result);
		}
	}

	private void abortDialog()
	{
		CDralaviaDebug.Log("PasswordConfirmDialog: Aborted.");

		CPasswordConfirmDialogResult outputResult = new CPasswordConfirmDialogResult();
		outputResult.yesPressed = false;
		outputResult.passwordEntered = String.Empty;
		Result = outputResult;

		CLogicManager.Instance.RemoveLogic( this );
		if (m_params.delegateDialogResult != null && m_params.delegateDialogResult.Valid)
		{
			m_params.delegateDialogResult.Invoke((CPasswordConfirmDialogResult)Result);
		}
	}
}
