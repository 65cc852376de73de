/*
 * Profile popup showing the user name, user id, portal id and build id, with account, sound, music
 * and avatar controls. Anonymous users see only the connect-account button, and others only the
 * delete-account button. While active, it registers as a popup with the logic queue, locks
 * selection input and switches the GUI mode, and OnDeactivate undoes all three. The toggles write
 * preferences, close re-enables the tutorial and deactivates the menu, and logout starts the
 * logout process.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

using Dralavia;
using HarborMaster;


using Dralavia.Plugins.Alvario;

public class CProfileMenuComponent : CGuiLogicComponent
{
	// Cached UI toggles
	private Toggle m_toggleSound;
	private Toggle m_toggleMusic;

	private CProfilePicSelectionComponent m_picSelectionComponent;
	
	//--------------------------------------------------------------------------
	protected override void OnInitGuiElements()
	{
		base.OnInitGuiElements(); 

		Text txtName = FindElement<Text>("Name_txt");
		string strName = CUserInfoManager.Instance.userName;
		// A user without a name gets a localized placeholder text instead.
		if(strName == null)
			strName = CDralaviaLocaManager.GetInstance().Get(80);
		txtName.text = strName;

		Text txtUserID = FindElement<Text>("UserID_txt");
		txtUserID.text = CUserInfoManager.Instance.userId;

		Text txtPortalID = FindElement<Text>("PortalID_txt");
		string strPortalId = CUserInfoManager.Instance.portalId;
		// Shown when no portal id is known.
		if(strPortalId == null)
			strPortalId = "-";
		txtPortalID.text = strPortalId;

		Text txtGameVersion = FindElement<Text>("GameVersion_txt");
		txtGameVersion.text = CRGlobals.BUILD_ID;

		// show delete or connect account depending on whether the user is anonymous
		{
			RectTransform bgDel = FindTransform("BG_DeleteAccount");
			// Exactly one of the delete and connect panels is visible, and a listener is added
			// only to the button in the visible one.
			bgDel.gameObject.SetActive(!CUserInfoManager.Instance.IsAnonymous);
			if(!CUserInfoManager.Instance.IsAnonymous)
			{
				Button btnDelete = FindElement<Button>("BtnDeleteAccount");
				btnDelete.onClick.AddListener(OnDeleteButtonClicked);
			}
		}

		{
			RectTransform bgLink = FindTransform("BG_ConnectAccount");
			bgLink.gameObject.SetActive(CUserInfoManager.Instance.IsAnonymous);
			if(CUserInfoManager.Instance.IsAnonymous)
			{
				Button btnLink = FindElement<Button>("BtnConnectAccount");
				btnLink.onClick.AddListener(OnLinkButtonClicked);
			}
		}

		// Sound and Music toggles
		m_toggleSound = FindElement<Toggle>("BtnSound");
		// Listeners are added once during init, so repeated activation does not stack them.
		m_toggleSound.onValueChanged.AddListener(OnToggleSfxChanged);
		
		m_toggleMusic = FindElement<Toggle>("BtnMusic");
		m_toggleMusic.onValueChanged.AddListener(OnToggleMusicChanged);

		// The avatar picker is created here and added to the same GuiLogic as a child of this
		// menu.
		m_picSelectionComponent = new CProfilePicSelectionComponent();
		m_picSelectionComponent.Init(GuiLogic, FindTransform("Select_Avatar", true), false, true);
		GuiLogic.AddGuiComponent(m_picSelectionComponent);
		m_picSelectionComponent.Parent = this;
	}
	
	//--------------------------------------------------------------------------
	protected override void OnActivate()
	{
		base.OnActivate();

		// Paired with PopupLogicDeactivated, UnlockInput and the mode reset in OnDeactivate; each
		// activation needs a matching deactivation.
		CLogicQueueManager.Instance.PopupLogicActivated();
		
		CSelectionManager.Instance.LockInput();
		CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.SHOW_PROFILEMENU);

		// Initialize Toggle button states from the preferences.
		m_toggleSound.isOn = CPreferencesManager.Instance.SoundMuted;
		m_toggleMusic.isOn = CPreferencesManager.Instance.MusicMuted;
	}

	//--------------------------------------------------------------------------
	protected override void OnDeactivate()
	{
		base.OnDeactivate();

		CLogicQueueManager.Instance.PopupLogicDeactivated();
		
		CSelectionManager.Instance.UnlockInput();
		CGuiHandler.Instance.ChangeMode(CGuiHandler.MODE.DEFAULT);
	}

	//--------------------------------------------------------------------------
	private void OnToggleSfxChanged(bool _value)
	{
		if(CPreferencesManager.Instance.SoundMuted != _value) // suppress infinite event loops
		{
			CPreferencesManager.Instance.SoundMuted = _value;
			// Ambient sound follows the sound toggle.
			CPreferencesManager.Instance.AmbientMuted = _value;	// mute ambient sound as well
		}
	}	

	//--------------------------------------------------------------------------
	private void OnToggleMusicChanged(bool _value)
	{
		// Writes only on a real change, as the sound handler does.
		if(CPreferencesManager.Instance.MusicMuted != _value)
		{
			CPreferencesManager.Instance.MusicMuted = _value;
		}
	}

	private void OnDeleteButtonClicked()
	{
		CExternalInterfaceManager.Instance.ProcessDeleteAccount();
	}

	private void OnLinkButtonClicked()
	{
		CSollafenLinkAccountProcedureManager.Instance.ShowLinkAccountDialog(false);
	}

	public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier) 
	{
		base.OnUGuiButtonReleased(_Button, _EventIdentifier);

		if(_EventIdentifier == "BtnClose")
		{
			// Closing re-enables the tutorial GUI when one exists.
			CTutorialGUI tut = CLogicManager.Instance.GetLogic<CTutorialGUI>();
			if(tut != null)
				tut.Enabled = true;

			Active = false;
		}
		else if(_EventIdentifier == "BtnLogout")
		{
			CExternalInterfaceManager.Instance.BeginLogoutProcess();
		}
	}
}
