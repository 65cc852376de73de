// Engine control for the host and the tests (no Unity counterpart): sets the stand-in up, runs player-loop frames, sends input and clicks, quits.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static partial class StandIn
	{
		internal static bool s_QuitRequested;

		public static bool QuitRequested
		{
			get { return s_QuitRequested; }
		}

		// Application.dataPath = dataPath (the game's "Assets" folder), resources from dataPath/Resources, saves and PlayerPrefs in persistentDataPath; the scene and time start afresh.
		public static void Setup(string dataPath, string persistentDataPath, int screenWidth, int screenHeight)
		{
			PlayerLoop.Reset();
			EventSystems.EventSystem.ResetAll();
			Camera.ResetAll();
			SceneManagement.SceneManager.ResetAll();
			Application.s_DataPath = dataPath == null ? "" : dataPath.TrimEnd('/', '\\');
			Application.s_PersistentDataPath = persistentDataPath == null ? "" : persistentDataPath.TrimEnd('/', '\\');
			if (Application.s_PersistentDataPath.Length > 0)
				Directory.CreateDirectory(Application.s_PersistentDataPath);
			Application.s_LoadedLevelName = "";
			Application.s_LoadedLevel = 0;
			Screen.s_Width = screenWidth;
			Screen.s_Height = screenHeight;
			Time.Reset();
			Input.Reset();
			Resources.ClearCache();
			PlayerPrefs.Reload();
			s_QuitRequested = false;
		}

		// The same folders and screen again, with a fresh scene and time (for tests).
		public static void Reset()
		{
			Setup(Application.s_DataPath, Application.s_PersistentDataPath, Screen.s_Width, Screen.s_Height);
		}

		// One player-loop tick: time advances, Start, Update, coroutines, LateUpdate, end of frame, deferred Destroy.
		public static void Frame(float deltaTime = 1f / 30f)
		{
			PlayerLoop.Frame(deltaTime);
		}

		public static void SetMouse(Vector3 position, bool buttonDown)
		{
			Input.SetMouse(position, buttonDown);
		}

		public static void SetKey(KeyCode key, bool down)
		{
			Input.SetKey(key, down);
		}

		// Quitting as Unity does it: OnApplicationQuit on every behaviour, then every object is destroyed.
		public static void Quit()
		{
			s_QuitRequested = true;
			PlayerLoop.SendToAll("OnApplicationQuit");
			PlayerPrefs.Save();
			PlayerLoop.DestroyAll(false);
		}
	}
}
