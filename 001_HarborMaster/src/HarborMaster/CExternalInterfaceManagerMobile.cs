/*
 * Handles platform actions for mobile builds: opening links, payment, startup parameters, logout,
 * reload, exit and the device identifier. Account deletion is a chain of one-shot callbacks.
 * Anonymous users confirm in a yes/no dialog; other users enter their password, which is checked
 * by logging in with it. A confirmed request goes to the backend, and the response handler removes
 * the waiting popup and shows a feedback dialog; after a success, closing that dialog reloads the
 * game. Game service updating is switched off while deletion is pending and switched back on at
 * each failure and after the success dialog closes.
 */
namespace HarborMaster
{
	using UnityEngine;
	using SimpleJSON;
	using Dralavia;
	using Dralavia.Plugins.Alvario;

	public class CExternalInterfaceManagerMobile : CExternalInterfaceManager
	{
		/// <summary>
		/// Salt passed, together with true, on every call to UniqueIdentifier when this class
		/// computes the device identifier.
		/// </summary>
		public static string UDID_SALT = "YOUR_UDID_SALT";

		public CExternalInterfaceManagerMobile()
		{
			CDralaviaDebug.Log("UDID: " + GetUniqueDeviceIdentifier());
		}

		public override void OpenUrl(string _url)
		{
			CDralaviaDebug.Log("Opening Url: " + _url);
			Application.OpenURL(_url);
		}



		public override void OpenPayment()
		{
			// The payment dialog opens only after the payment handler reports it is initialized;
			// before that, a notice dialog is queued instead.
			if (CHMPaymentHandler.Instance.IsPaymentInitialized)
			{
				CPaymentDialog.OpenDialog();
			}
			else
			{
				// payment can not be initilized, so just show a feedback popup
				CDialogParams dialogParams = new CDialogParams("PaymentNotYetAvail", 11200, 96);
				CLogicQueueManager.Instance.QueueLogic<CDialog>(dialogParams);
			}
		}


		private CLogic m_loadingScreenChildLogic = null;


		public override void RequestParamsAsync()
		{
			// Mobile builds have no hosting page to ask, so the response is built inside a timer
			// callback rather than during this call, and it carries an empty JSON object as its
			// parameters.
			CTimerManager.Instance.AddWaitForUpdates("RequestParamsMobile", 1,
				delegate(CTimerManager.STimer t)
				{
					JSONNode dummyNode = new JSONClass();
					HandleParamsReceived(new CRequestParamsResponse(dummyNode));
				});
		}



		/**
		 * Backend call which will delete user account on all servers
		 */
		public override void ProcessDeleteAccount()
		{
			CDralaviaDebug.Log("Mobile: ProcessDeleteAccount");
			// Anonymous accounts have no password to check, so a yes/no confirmation is enough;
			// every other account must re-enter its password.
			if (CUserInfoManager.Instance.IsAnonymous)
			{
				CYesNoDialogParams dialogParams = new CYesNoDialogParams();
				dialogParams.m_Identifier = "DeleteAccountRequesterDialog";
				dialogParams.TitleLocaId = 10110;
				dialogParams.DescriptionLocaId = 207;
				CYesNoDialog dialog = CLogicManager.Instance.AddLogicExclusive<CYesNoDialog>(dialogParams);
				dialogParams.DelegateDialogResult += OnDeleteAnonymousAccountRequesterDialogResult;
			}
			else
			{
				CPasswordConfirmDialogParams dialogParams = new CPasswordConfirmDialogParams();
				CPasswordConfirmDialog dialog = CLogicManager.Instance.AddLogicExclusive<CPasswordConfirmDialog>(dialogParams);
				dialogParams.delegateDialogResult += OnDeleteAccountRequesterDialogResult;
			}
			

		}



		protected override void ConcludeLogout()
		{
			CDralaviaDebug.Log("Mobile: ConcludeLogout()");
			CSollafenManager.Instance.Logout();

			// The last login kind is reset and the cleared login data is stored before ReloadGame
			// starts the login process again.
			CLoginDataManager.Instance.lastLogin = CLoginDataManager.ELastLogin.NONE;
			CLoginDataManager.Instance.ClearAndStoreLoginData();

			ReloadGame();
		}




		public override string GetUniqueDeviceIdentifier()
		{
			return UniqueIdentifier.Instance.GetUniqueDeviceIdentifier(true, UDID_SALT);
		}



		private void OnDeleteAccountRequesterDialogResult(CPasswordConfirmDialogResult _result)
		{
			if (_result.yesPressed)
			{
				CWaitingInfoPopupParams dialogParams = new CWaitingInfoPopupParams("DeletingAccountInfo", CDralaviaLocaManager.GetInstance().Get(11422));
				CLogicManager.Instance.AddLogicExclusive<CWaitingInfoPopup>(dialogParams);
				CGameServiceManager.Instance.updatingEnabled = false;

				// attempt to log in with given password for confirmation
				CSollafenManager.Instance.delegateLoginResponse += OnDeleteAccountPasswordConfirmationResponse;
				CSollafenManager.Instance.Login(CLoginDataManager.Instance.portalUsername, _result.passwordEntered);
			}
		}


		private void OnDeleteAccountPasswordConfirmationResponse(CAsyncResponse _response)
		{
			// Detaching first keeps later, unrelated login responses from restarting the deletion
			// flow.
			CSollafenManager.Instance.delegateLoginResponse -= OnDeleteAccountPasswordConfirmationResponse;

			if (_response is COkResponse)
			{
				CDralaviaDebug.Log("Delete account: Password confirmation: ok");
				CBackendServicesManager.Instance.delegateMobileDeleteAccountResponse += OnRequestDeleteAccountResponse;
				CBackendServicesManager.Instance.RequestMobileDeleteAccount();
			}
			else
			{
				CDralaviaDebug.Log("Delete account: Password confirmation: failed");
				CDialogParams dialogParams = new CDialogParams("DeleteAccountPasswordConfirmFailedDialog");
				dialogParams.TitleLocaId = 11200;
				dialogParams.DescriptionText = (_response as CErrorResponse).errorText;
				CLogicManager.Instance.RemoveLogic(typeof(CWaitingInfoPopup));

				// Updating was switched off when the waiting popup opened, so a failed
				// confirmation must switch it back on or the game stays paused.
				CGameServiceManager.Instance.updatingEnabled = true;
				CDialog failedConfirmDialog = CLogicManager.Instance.AddLogicExclusive<CDialog>(dialogParams);
			}
		}



		private void OnDeleteAnonymousAccountRequesterDialogResult(CYesNoDialogResult _result)
		{
			if (_result.yesPressed)
			{
				CWaitingInfoPopupParams dialogParams = new CWaitingInfoPopupParams("DeletingAccountInfo", CDralaviaLocaManager.GetInstance().Get(11422));
				CLogicManager.Instance.AddLogicExclusive<CWaitingInfoPopup>(dialogParams);
				CGameServiceManager.Instance.updatingEnabled = false;
				CBackendServicesManager.Instance.delegateMobileDeleteAccountResponse += OnRequestDeleteAccountResponse;
				CBackendServicesManager.Instance.RequestMobileDeleteAccount();
			}
		}


		private void OnRequestDeleteAccountResponse(CAsyncResponse _response)
		{
			// Both deletion paths attach this handler just before their request, so it detaches at
			// once to run only once per request.
			CBackendServicesManager.Instance.delegateMobileDeleteAccountResponse -= OnRequestDeleteAccountResponse;
			CLogicManager.Instance.RemoveLogic(typeof(CWaitingInfoPopup));
			CDialogParams dialogParams = new CDialogParams("DeleteAccountFeedbackDialog");

			if (_response is COkResponse)
			{
				// Saved login data and the session are cleared now, so the reload started from the
				// feedback dialog does not log back into the deleted account.
				CLoginDataManager.Instance.lastLogin = CLoginDataManager.ELastLogin.NONE;
				CLoginDataManager.Instance.ClearAndStoreLoginData();
				CSollafenManager.Instance.Logout();

				dialogParams.TitleLocaId = 10000;
				dialogParams.DescriptionLocaId = 213;
				dialogParams.DelegateDialogResult += OnDeleteAccountSuccessfulConfirmDialogResult;
			}
			else
			{
				dialogParams.TitleLocaId = 11200;
				// The backend error code is inserted into the localized error text.
				dialogParams.DescriptionText = CDralaviaLocaManager.GetInstance().Get(11202, (_response as CErrorResponse).errorCode.ToString());
				CGameServiceManager.Instance.updatingEnabled = true;
			}

			CLogicManager.Instance.AddLogicExclusive<CDialog>(dialogParams);
		}



		private void OnDeleteAccountSuccessfulConfirmDialogResult(CDialogResult _result)
		{
			CGameServiceManager.Instance.updatingEnabled = true;
			// Updating is switched back on, but the service state is set to disabled before the
			// login process restarts.
			CGameServiceManager.Instance.state = EGameServiceState.DISABLED;
			ReloadGame();
		}


		public override void ReloadGame()
		{
			CDralaviaDebug.Log("Mobile: ReloadGame()");
			CLoadupManager.Instance.BeginLoginProcess();
		}


		public override void ExitGame()
		{
			CDralaviaDebug.Log("Mobile: ExitGame()");
			Application.Quit();
		}
	}
}
