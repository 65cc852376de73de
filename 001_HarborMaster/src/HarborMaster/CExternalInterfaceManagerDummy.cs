
using UnityEngine;
using Holoville.HOTween;
using SimpleJSON;
using HarborMaster;

namespace HarborMaster
{
	/// <summary>
	/// Is used in the editor or other platforms which don't need the external interface.
	/// This eliminates the need for using #if waitForCompileIdiomFix in other script parts.
	/// </summary>
	public class CExternalInterfaceManagerDummy : CExternalInterfaceManager
	{
		public CExternalInterfaceManagerDummy()
			: base()
		{
		}

		public override void OpenUrl(string _url)
		{
			CDralaviaDebug.Log("Opening Url: " + _url);
			Application.OpenURL(_url);
		}

		public override void OpenPayment()
		{
		}

		public override void RequestParamsAsync()
		{
			// Delivered with a delay so callers see the same asynchronous flow as the real
			// interface.
			CTweenUtils.CallDelayed(delegate()
			{
				// Empty params, so every GetParameter call returns null with a warning.
				SimpleJSON.JSONNode dummyParams = new SimpleJSON.JSONClass();

				HandleParamsReceived(new CRequestParamsResponse(dummyParams));
			});
		}

		public override void ProcessDeleteAccount()
		{
		}

		public override void ReloadGame()
		{
			CDralaviaDebug.Log("Dummy: ReloadGame()");
			// Reloading here only requests the user info again.
			CLoadupManager.Instance.PerformRequestUserInfo();
		}

		public override void ExitGame()
		{
			CDralaviaDebug.Log("Dummy: ExitGame()");
		}

		protected override void ConcludeLogout()
		{
			//nothing, just idont finish logout, dont want to jump to loadup screen.
		}

		/// <summary>
		/// Callers must handle a null identifier.
		/// </summary>
		public override string GetUniqueDeviceIdentifier()
		{
			return null;
		}
	}
}
