using HarborMaster;

namespace Dralavia.Plugins.Alvario
{
	/// <summary>
	/// Runs the link flow: a dialog collects credentials, the manager logs in, falls back to
	/// registering if login fails, and then asks the backend to link the device to the portal
	/// account.
	/// </summary>
	public class CSollafenLinkAccountProcedureManager : CDralaviaManagerBase
	{
		private static CSollafenLinkAccountProcedureManager s_Instance;
		private bool m_bLogoutAfterLinkingSuccessful;
		
		public static CSollafenLinkAccountProcedureManager Instance { get { return s_Instance; } }
	
		protected override void OnAddManager()
		{
			base.OnAddManager();
			s_Instance = this;
		}
		
		protected override void OnRemoveManager()
		{
			base.OnRemoveManager();
			s_Instance = null;
		}
	
		public void ShowLinkAccountDialog(bool _bLogoutAfterLinkingSuccessful)
		{
			m_bLogoutAfterLinkingSuccessful = _bLogoutAfterLinkingSuccessful;
			
			CPortalCreateAccountDialogParams params_ = new CPortalCreateAccountDialogParams();
			params_.username = CLoginDataManager.Instance.portalUsername;
			// The password is prefilled only when storing login data is allowed.
			if (CLoginDataManager.Instance.storingLoginDataAllowed) params_.password = CLoginDataManager.Instance.portalPassword;
			params_.email = CLoginDataManager.Instance.portalEmail;
			params_.allowStoreData = CLoginDataManager.Instance.storingLoginDataAllowed;
			params_.delegateDialogResult += delegate(CPortalCreateAccountDialogResult _result) {
				if (_result.loginPressed)
				{
					CLoginDataManager.Instance.portalUsername = _result.username;
					CLoginDataManager.Instance.portalPassword = _result.password;
					CLoginDataManager.Instance.portalEmail = _result.email;
					CLoginDataManager.Instance.storingLoginDataAllowed = _result.allowStoreData;
					// Credentials are written to CLoginDataManager first, because
					// BeginLinkProcedure reads them from there.
					BeginLinkProcedure();
				}
			};
			CLogicManager.Instance.AddLogicExclusive<CPortalCreateAccountDialog>(params_);
		}
	
		public void BeginLinkProcedure()
		{	
			// we open a waiting info popup that should not be closable by pressing the "exit"-Button
			CWaitingInfoPopupParams params_ = new CWaitingInfoPopupParams("LinkAccountInProgressInfo", CDralaviaLocaManager.GetInstance().Get(11422));
			CLogicManager.Instance.AddLogicExclusive<CWaitingInfoPopup>(params_);	
			
			// we try to login with the portal backend
			string username = CLoginDataManager.Instance.portalUsername;			
			string password = CLoginDataManager.Instance.portalPassword;			
			string email = CLoginDataManager.Instance.portalEmail;
			// The handler is subscribed before Login. The dummy wrapper answers with a delayed
			// call, and the handler unsubscribes itself in its first line.
			CSollafenManager.Instance.delegateLoginResponse += OnLinkProcedureLoginResponse;
			CSollafenManager.Instance.Login(username, password);	
		}
		
		private void OnLinkProcedureLoginResponse(CAsyncResponse response)
		{
			CSollafenManager.Instance.delegateLoginResponse -= OnLinkProcedureLoginResponse;
			// Any login failure, not just "unknown account", leads to a registration attempt with
			// the same credentials.
			if (response is COkResponse)
			{
				OnPortalAccountLoggedIn();
			}
			else
			{
				// we try to register a new account with the portal backend.
				string username = CLoginDataManager.Instance.portalUsername;			
				string password = CLoginDataManager.Instance.portalPassword;			
				string email = CLoginDataManager.Instance.portalEmail;
				CSollafenManager.Instance.delegateRegisterResponse += OnLinkProcedureRegisterResponse;
				CSollafenManager.Instance.Register(username, password, email);
			}
		}
		
		private void OnLinkProcedureRegisterResponse(CAsyncResponse response)
		{
			CSollafenManager.Instance.delegateRegisterResponse -= OnLinkProcedureRegisterResponse;
			if (response is COkResponse)
			{
				// portal account ready, we tell backend to link account
				OnPortalAccountLoggedIn();
			}
			else
			{
				CLogicManager.Instance.RemoveLogic(typeof(CWaitingInfoPopup));	//we need to remove the waiting popup to use the showExclusive stuff to display other screens

				CSollafenRegisterErrorResponse sollafenErrorResponse = response as CSollafenRegisterErrorResponse ;
				// When fields have errors, the create-account dialog stays open with per-field
				// messages, and the stored password is kept so the user can correct the input.
				if ((sollafenErrorResponse != null) && (sollafenErrorResponse.HasAnyInputParameterErrors))
				{
					if (CPortalCreateAccountDialog.currentInstance != null)
					{
						CPortalCreateAccountDialog.currentInstance.ClearErrorTexts();
						CPortalCreateAccountDialog.currentInstance.UsernameError = sollafenErrorResponse.usernameError;
						CPortalCreateAccountDialog.currentInstance.PasswordError = sollafenErrorResponse.passwordError;
						CPortalCreateAccountDialog.currentInstance.MailError = sollafenErrorResponse.mailError;
					}
				}
				else
				{					
					// in case of a register error, we better close this dialog and clear the portal password.
					CLoginDataManager.Instance.portalPassword = string.Empty;
					CGameServiceHelper.HandleErrorResponse(EGameServiceErrorLevel.NOTIFY_USER, response);
				}
			}
		}
		
		private void OnPortalAccountLoggedIn()
		{
			CRequestUserInfoParams params_ = new CRequestUserInfoParams();
			params_.deviceId = CLoginDataManager.Instance.GetOrCreateDeviceId();
			params_.oauthToken = CSollafenManager.Instance.GetAccessToken();
			params_.oauthSecret = CSollafenManager.Instance.GetAccessTokenSecret();
			// Subscribe before sending the request so the response cannot be missed. The handler
			// removes itself.
			CBackendServicesManager.Instance.delegateMobileLinkAccountResponse += OnLinkProcedureLinkAccountResponse;
			CBackendServicesManager.Instance.RequestMobileLinkAccount(params_);
		}
		
		private void OnLinkProcedureLinkAccountResponse(CAsyncResponse response)
		{	
			CBackendServicesManager.Instance.delegateMobileLinkAccountResponse -= OnLinkProcedureLinkAccountResponse;
			CLogicManager.Instance.RemoveLogic(typeof(CWaitingInfoPopup));			//we need to remove the waiting popup before we can show other dialogs
			if (response is COkResponse)
			{
				// we inform harbormasters gameserviceManager to switch into DISABLED state. 
				// If we did not do this, we would run into automatic login attempts which would also work
				// because there is now a backendaccount registered to our terminal ID also. 
				// Therefore there would be NO possibility to create a second (local) account on a second device.
				// The local account creation will work later when we showed the user that his linking was successful
				CGameServiceManager.Instance.state = EGameServiceState.DISABLED;
				CLoginDataManager.Instance.lastLogin = CLoginDataManager.ELastLogin.SUCCESS;	
				CLoginDataManager.Instance.StoreLoginDataIfAllowed();					//in case it was linked successful we want to store the currently used login data.
				CDialogParams dialogParams = new CDialogParams("LinkAccountSuccessfulDialog", 49, 6000020);
				// The dialog cannot be dismissed. The only way forward is confirming it, which
				// triggers the switch to the title screen or the user-info request.
				dialogParams.m_bAllowExit = false;
				dialogParams.m_bCloseOnOk = false;
				dialogParams.DelegateDialogResult += OnLinkSuccessDialogConfirmed;
				CLogicManager.Instance.AddLogicExclusive<CDialog>(dialogParams);
			}
			else
			{
				// in case of a registeraccount error, we want to unset the portalPassword
				CLoginDataManager.Instance.portalPassword = string.Empty;
				CGameServiceHelper.HandleErrorResponse(EGameServiceErrorLevel.NOTIFY_USER, response);
			}
		}
		
		//depending on m_bLogoutAfterLinkingSuccessful we either switch to the title screen
		//or request the user info.
		private void OnLinkSuccessDialogConfirmed(CDialogResult _result)
		{				
			if(m_bLogoutAfterLinkingSuccessful)
			{
				CLoadupManager.Instance.PerformSwitchToTitleScreen();
			}
			else
			{
				CLoadupManager.Instance.PerformRequestUserInfo();
			}
		}
	}
}
