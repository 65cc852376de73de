using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Provides the entry point for updating the master manager for all managers.
/// </summary>
/// <date>22.01.13 2013
/// 	Made class unity exclude from obfuscation
/// </date>
[Obfuscation(Exclude = true)]
public class CDralaviaMasterManagerUpdater : MonoBehaviour
{
	//-----------------------------------
	//				MonoBehaviour			
	//-----------------------------------	
	void Awake ()
	{
		// Keeps the updater alive across scene loads so managers keep receiving frame callbacks.
		DontDestroyOnLoad (this);
	}

	void Update()
	{
		CDralaviaMasterManager.Instance.OnUpdate ();
	}

	void LateUpdate()
	{
		CDralaviaMasterManager.Instance.OnLateUpdate ();
	}

	void OnEnable()
	{
	}

	void OnDisable()
	{
	}

	/// <summary>
	/// Called by Unity when the app quits.
	/// </summary>
	void OnApplicationQuit()
	{
		CDralaviaDebug.LogWarning("OnApplicationQuit received!");
		CDralaviaMasterManager.Instance.OnApplicationQuit();
	}

	void OnDrawGizmos ()
	{
		CDralaviaMasterManager.Instance.OnDrawGizmos ();
	}

	/// <summary>
	/// LowMemoryWarning Called if Unity recieves a low memory warning from the Operating System. Called on iPhone, iPod Touch, iPad, Normally called as you are quitting your game. This is your last chance to gracefully take action, perhaps by unloading some data which is using lots of memory
	/// </summary>
	public void LowMemoryWarning (string _AppleSuxxBigTime)
	{
		CDralaviaDebug.LogWarning ("LowMemoryWarning received!");

		// Unloads all assets, which are not used as references currently. The method iterates over all assets and checks whether they are references somewhere. If not, the memory is freed.
		// Note that assets, which are currently instantiated, don't get removed.
		// This can be used for initial cleanup in LoadLevelAdditive, to gain a few MBs before loading additive scenes.
		// Warning: not currently guaranteed to conserve any memory.
		AsyncOperation result = Resources.UnloadUnusedAssets ();

		// Calling System.GC.Collect() will mark immediately all the instance that don't have any refs as marked for collection and schedules the GC thread.
		System.GC.Collect ();

		CDralaviaDebug.LogWarning ("Called Resources.UnloadUnusedAssets()");
	}

	public void OnApplicationFocus(bool pauseStatus)
	{
		// The parameter carries the focus state, despite its name.
		CDralaviaMasterManager.Instance.OnApplicationFocus (pauseStatus);
	}

	public void OnApplicationPause(bool pauseStatus)
	{
		CDralaviaMasterManager.Instance.OnApplicationPause(pauseStatus);
	}
}
