/*
 * Handles platform actions for web builds by calling functions on the hosting page through
 * Application.ExternalCall and ExternalEval. When the manager is added, it creates a persistent
 * receiver object that keeps a reference back to it. A parameter request starts a countdown of 10
 * in the units of aTimeElapsed. HandleParamsReceivedFromWeb cancels that countdown; if it is never
 * called, OnUpdateManager reports a timeout error instead.
 */
namespace HarborMaster
{
	using UnityEngine;
	using SimpleJSON;

	public class CExternalInterfaceManagerWeb : CExternalInterfaceManager
	{
		private GameObject m_MessageReceiverObject = null;


		public CExternalInterfaceManagerWeb()
		{

		}

		/**
		 * Attach some stuff here.
		 */
		protected override void OnAddManager()
		{
			m_MessageReceiverObject = new GameObject("Alvario_MessageReceiver");
			m_MessageReceiverObject.AddComponent<CAlvarioMessageReceiver>().manager = this;
			// DontDestroyOnLoad keeps the receiver alive across scene loads, so page messages
			// still arrive after a level change.
			GameObject.DontDestroyOnLoad(m_MessageReceiverObject);
		}


		public override void OpenUrl(string _url)
		{
			CDralaviaDebug.Log("Opening Url: " + _url);
			// Backslashes are escaped first so the escapes added afterwards are not doubled.
			// Quotes and line breaks are escaped so the URL stays inside the single-quoted
			// JavaScript string; null becomes an empty string.
			string escapedUrl = (_url ?? "").Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
			Application.ExternalEval("window.open('" + escapedUrl + "','_blank')");
		}



		public override void OpenPayment()
		{
			if (CMainGUI.Instance.IsFullscreenEnabled())
			{
				CMainGUI.Instance.SetFullscreenEnabled(false);
			}

			Application.ExternalCall("OpenPayment");
		}


		public override void RequestParamsAsync()
		{
			m_receiveParamsTimeout = 10;
			Application.ExternalCall("RequestParams");
		}


		/// <summary>
		/// A value of -1 means no request is pending; any positive value is the time left before
		/// the request counts as timed out.
		/// </summary>
		private float m_receiveParamsTimeout = -1;


		internal void HandleParamsReceivedFromWeb(JSONNode param)
		{
			m_receiveParamsTimeout = -1;
			HandleParamsReceived(new CRequestParamsResponse(param));
		}


		public override void ProcessDeleteAccount()
		{
			CDralaviaDebug.Log("Showing delete account dialog");
			Application.ExternalCall("DeleteAccount");
		}



		public override void ReloadGame()
		{
			CDralaviaDebug.Log("Reloading game.");
			Application.ExternalCall("ReloadGame");
		}



		public override void ExitGame()
		{
			CDralaviaDebug.Log("Exit game (reloading).");
			Application.ExternalCall("ReloadGame");
		}



		protected override void ConcludeLogout()
		{
			CDralaviaDebug.Log("Loading logout page.");
			Application.ExternalCall("LoadLogoutPage");
		}



		public override string GetUniqueDeviceIdentifier()
		{
			// Web builds report no device identifier, so callers receive null.
			return null;
		}

		protected override void OnUpdateManager(float aTimeElapsed)
		{
			base.OnUpdateManager(aTimeElapsed);

			if (m_receiveParamsTimeout > 0)
			{
				m_receiveParamsTimeout -= aTimeElapsed;

				// The error fires once. With a countdown of 10 and 0.5 per update, the twentieth
				// update brings it to 0, and after that the value is no longer positive, so the
				// check above skips.
				if (m_receiveParamsTimeout <= 0)
				{
					HandleParamsReceived(new CErrorResponse(CErrorResponse.ERR_EXTERNAL_INTERFACE, "CExternalInterfaceManagerWeb: Timeout calling for website ReceiveParams()!"));
				}
			}
		}
	}
}
