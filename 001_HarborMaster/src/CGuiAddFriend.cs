/*
 * Runs a dialog scene where the player types a name and sends a friend request. OnStart wraps the
 * input text in a CGuiTextInput with an email-style touch keyboard. OnUpdate polls the input each
 * frame, enables the invite button only while the text is non-empty, and also submits on Return.
 * AddFriend remembers the name and passes AddFriendDone to CFriendManager. That callback then
 * opens a confirmation or an error dialog, both showing the name.
 */
using UnityEngine;
using HarborMaster;
using UnityEngine.UI;

public class CGuiAddFriend : CGuiLogicBase
{

	private Text						m_TBSearch;
	private Button						m_BtnSearch;
	private CGuiTextInput				m_textInput;
	/// <summary>
	/// Stored so the asynchronous response can report the exact name that was sent.
	/// </summary>
	private string 						m_CurrentFriend = string.Empty;
	
	public CGuiAddFriend()
	{
		Scene = "AddFriendsDialog";
	}

	public override void OnParams( CLogicParams _Params )
	{
		base.OnParams( _Params );
	}

	public override void OnStart()
	{
		base.OnStart();

		m_TBSearch		= FindElement<Text>("TbInputField");
		m_BtnSearch			= FindElement<Button>("BtnInvite");

		CGuiTextInputForm form = new CGuiTextInputForm(m_TBSearch);

		// modify form to our needs
		form.m_KeyboardType = TouchScreenKeyboardType.EmailAddress;
		m_textInput = new CGuiTextInput(form, false);
	
		// blank out the text
		m_textInput.SetInputText(m_TBSearch, string.Empty);
	}

	public override void OnUpdate()
	{		
		base.OnUpdate();
		
		if(m_textInput != null)
			m_textInput.Update();

		// The button state is written only when it changes. Return sends a request on each press
		// while the text is non-empty.
		if (IsValidInput(GetInputText()))
		{
			if (m_BtnSearch.interactable == false)
				m_BtnSearch.interactable = true;

			if (Input.GetKeyDown(KeyCode.Return))
				AddFriend(GetInputText());
		}
		else
		{
			if (m_BtnSearch.interactable == true)
				m_BtnSearch.interactable = false;
		}
	}

	private bool IsValidInput(string _Input)
	{
		return GetInputText().Length > 0;
	}

	private string GetInputText()
	{
		return m_textInput.GetInputText(m_TBSearch, true);
	}
	
	public override void OnUGuiButtonReleased( Selectable _Button, string _EventIdentifier )
	{
		base.OnUGuiButtonReleased( _Button, _EventIdentifier );
		if ( _EventIdentifier == "BtnInvite" )
		{
			if (IsValidInput(GetInputText()))
				AddFriend(GetInputText());
		}
		else if(_EventIdentifier == "BG_InputField")
		{
			// Tapping the field background makes the search text the active input target again.
			m_textInput.ChangeInputObject(m_TBSearch);
		}
		else if(_EventIdentifier == "BtnClose" || _EventIdentifier == "BtnBGClose")
		{
			CLogicManager.Instance.RemoveLogic(this);
		}

	}
	
	
	private void AddFriend(string _SearchString)
	{
		m_CurrentFriend = _SearchString;
		
		CFriendManager.Instance.AddFriend(m_CurrentFriend, AddFriendDone);
	}
	
	private void AddFriendDone(CErrorResponse _ResponseStatus)
	{
		CDralaviaDebug.Log("Received AddFriend response for: " + m_CurrentFriend + ": " + _ResponseStatus);

		// A null response counts as success, the same as error code 0. On success this dialog is
		// removed before the confirmation dialog is added.
		if(_ResponseStatus == null || _ResponseStatus.errorCode == 0)
		{	
			CLogicManager.Instance.RemoveLogic(this);

			CDialogParams dialogAddFriendParams = new CDialogParams("FriendRequestSend", 10000, 10008);
			dialogAddFriendParams.DescriptionLocaParams = new object[]{m_CurrentFriend};
			dialogAddFriendParams.DelegateDialogResult += OnFriendAddedDialogConfirmed;

			CLogicManager.Instance.AddLogic<CDialog>(dialogAddFriendParams);
			return;
		}

		// On failure the description uses the localization id derived from the error, and this
		// dialog is not removed.
		int errCodeId = _ResponseStatus.GetErrorCodeLocaId();

		CDialogParams dialogNoFriendParams = new CDialogParams("FriendNotFound", 10000, errCodeId);
		dialogNoFriendParams.DescriptionLocaParams = new object[]{m_CurrentFriend};
		dialogNoFriendParams.DelegateDialogResult += OnFriendNotFoundDialogConfirmed;

		CLogicManager.Instance.AddLogic<CDialog>(dialogNoFriendParams);

	}

	private void OnFriendAddedDialogConfirmed(CDialogResult _res)
	{
	}

	private void OnFriendNotFoundDialogConfirmed(CDialogResult _res)
	{
	}


}
