namespace HarborMaster
{
using UnityEngine;

using HarborMaster;
using SimpleJSON;

/// <summary>
/// Excluded from renaming so the web page can call these methods by name.
/// </summary>
[System.Reflection.Obfuscation (Exclude = true)]
public class CAlvarioMessageReceiver : MonoBehaviour {
	
	[HideInInspector]
	public CExternalInterfaceManagerWeb manager;		// interface to access non-static methods of CExternalInterfaceManagerWeb
	
	// called the first time when params are received from WEB
	public void ReceiveParams(string arg){
		CDralaviaDebug.Log("CAlvarioMessageReceiver: ReceiveParams received");
		JSONNode jdata = SimpleJSON.JSON.Parse(arg);
		manager.HandleParamsReceivedFromWeb(jdata);
	}
	
	// called when user is trying to logout
	public void BeginLogout(string arg) {
		manager.BeginLogoutProcess();
	}
	
}
}
