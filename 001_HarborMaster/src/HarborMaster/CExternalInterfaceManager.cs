/*
 * Abstract base and static access point for the external interface, with platform work left to
 * subclasses. AddManager registers the mobile or the dummy subclass depending on
 * CRGlobals.EXTERNAL_INTERFACE_ENABLED. The constructor publishes the new object as Instance, and
 * OnRemoveManager clears it. Subclasses answer RequestParamsAsync by calling HandleParamsReceived,
 * which stores the parameters that GetParameter reads. Logout passes through a yes/no dialog, then
 * the game service logout, then the subclass's ConcludeLogout.
 */
using SimpleJSON;
using UnityEngine;
using Holoville.HOTween;

namespace HarborMaster
{
	/// <summary>
	/// Handles the communication with the external portal interface. The handler and actual implementation of the external interface aren't
	/// obfuscated and are easily accessible from outside of the game. To avoid direct calls and therefore direct handling of the external interface a wrapper class is needed.
	/// </summary>
	public abstract class CExternalInterfaceManager : CDralaviaManagerBase
	{
		public CDralaviaGenericDelegate<System.Action<CAsyncResponse>> delegateOnReceivedParams =
			new CDralaviaGenericDelegate<System.Action<CAsyncResponse>>();
		private static CExternalInterfaceManager s_Instance;

		private JSONNode m_param;

		public CExternalInterfaceManager()
		{
			// The most recently constructed instance wins; Instance is null before construction
			// and after removal.
			s_Instance = this;
		}

		static CExternalInterfaceManager()
		{
		}

		public static CExternalInterfaceManager Instance
		{
			get
			{
				return s_Instance;
			}
		}

		public abstract void OpenUrl(string _url);

		public abstract void OpenPayment();

		public abstract void RequestParamsAsync();

		public abstract void ProcessDeleteAccount();

		public abstract void ReloadGame();

		public abstract void ExitGame();

		protected abstract void ConcludeLogout();

		public abstract string GetUniqueDeviceIdentifier();

		public static void AddManager()
		{
			if (CRGlobals.EXTERNAL_INTERFACE_ENABLED)
				CDralaviaMasterManager.Instance.AddManager<CExternalInterfaceManagerMobile>("ExternalInterfaceManager");
			else
				CDralaviaMasterManager.Instance.AddManager<CExternalInterfaceManagerDummy>("ExternalInterfaceManager");
		}

		protected override void OnRemoveManager()
		{
			base.OnRemoveManager();
			s_Instance = null;
		}

		public JSONNode GetParameter(string _key)
		{
			// Throws until HandleParamsReceived has stored a CRequestParamsResponse, because other
			// response types never set the parameters.
			if (m_param == null)
			{
				throw new GameConfigException("GetParameter() cannot not be called before StartRequestParams() has been completed.");
			}

			// A missing key logs a warning and returns null, so callers must check the result.
			if (m_param[_key] == null)
			{
				CDralaviaDebug.LogWarning("ExternalInterface parameter " + _key + " was requested but is not available.");
				return null;
			}

			return m_param[_key];
		}

		protected void HandleParamsReceived(CAsyncResponse _response)
		{
			if (_response is CRequestParamsResponse)
			{
				m_param = (_response as CRequestParamsResponse).jsonParams;
			}

			// Listeners are notified for every response, including ones that did not set the
			// parameters.
			this.delegateOnReceivedParams.fire(_response);
		}

		protected override void OnUpdateManager(float aTimeElapsed)
		{
			base.OnUpdateManager(aTimeElapsed);
		}

		#region Logout

		/// <summary>
		/// Show dialog and finsh logout process
		/// </summary>
		internal void BeginLogoutProcess()
		{
			//show dialog
			CYesNoDialogParams param = new CYesNoDialogParams();
			param.TitleLocaId = 10000;
			param.DescriptionText = CDralaviaLocaManager.GetInstance().Get(11420);
			if (!CQuestManager.Instance.IsTutorialCompleted()) param.DescriptionText += "\n\n" + CDralaviaLocaManager.GetInstance().Get(11421);
			// Only a yes answer starts the logout; a no answer does nothing.
			param.DelegateDialogResult += OnLogoutRequesterDialogResult;

			var dialog = CLogicManager.Instance.AddLogicExclusive<CYesNoDialog>(param);
		}

		private void OnLogoutRequesterDialogResult(CYesNoDialogResult _result)
		{
			if (_result.yesPressed)
			{
				// The handler is subscribed before BeginLogout is called, so it is already in
				// place when completion is reported.
				CGameServiceManager.Instance.delegateLogoutComplete += OnGameServiceLogoutComplete;
				CGameServiceManager.Instance.BeginLogout();
			}
		}

		private void OnGameServiceLogoutComplete()
		{
			// Unsubscribes first, so a later logout completion does not call ConcludeLogout again
			// through this handler.
			CGameServiceManager.Instance.delegateLogoutComplete -= OnGameServiceLogoutComplete;
			ConcludeLogout();
		}

		#endregion
	}
}
