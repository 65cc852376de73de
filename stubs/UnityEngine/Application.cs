// Stand-in for UnityEngine.Application: a desktop player (LinuxPlayer, never the editor) with the data folders set by StandIn.Setup.
using System;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		OSXDashboardPlayer = 4,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		XBOX360 = 10,
		PS3 = 9,
		Android = 11,
		NaCl = 12,
		FlashPlayer = 15,
		LinuxPlayer = 13,
		LinuxEditor = 16,
		WebGLPlayer = 17,
		MetroPlayerX86 = 18,
		WSAPlayerX86 = 18,
		MetroPlayerX64 = 19,
		WSAPlayerX64 = 19,
		MetroPlayerARM = 20,
		WSAPlayerARM = 20,
		WP8Player = 21,
		BlackBerryPlayer = 22,
		TizenPlayer = 23,
		PSP2 = 24,
		PS4 = 25,
		PSM = 26,
		XboxOne = 27,
		SamsungTVPlayer = 28,
		WiiU = 30,
		BB10Player = 22,
		tvOS = 31
	}

	public enum SystemLanguage
	{
		Afrikaans = 0,
		Arabic = 1,
		Basque = 2,
		Belarusian = 3,
		Bulgarian = 4,
		Catalan = 5,
		Chinese = 6,
		Czech = 7,
		Danish = 8,
		Dutch = 9,
		English = 10,
		Estonian = 11,
		Faroese = 12,
		Finnish = 13,
		French = 14,
		German = 15,
		Greek = 16,
		Hebrew = 17,
		Hugarian = 18,
		Icelandic = 19,
		Indonesian = 20,
		Italian = 21,
		Japanese = 22,
		Korean = 23,
		Latvian = 24,
		Lithuanian = 25,
		Norwegian = 26,
		Polish = 27,
		Portuguese = 28,
		Romanian = 29,
		Russian = 30,
		SerboCroatian = 31,
		Slovak = 32,
		Slovenian = 33,
		Spanish = 34,
		Swedish = 35,
		Thai = 36,
		Turkish = 37,
		Ukrainian = 38,
		Vietnamese = 39,
		ChineseSimplified = 40,
		ChineseTraditional = 41,
		Unknown = 42,
		Hungarian = 18
	}

	public enum ThreadPriority
	{
		Low = 0,
		BelowNormal = 1,
		Normal = 2,
		High = 4
	}

	public partial class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static LogCallback s_RegisteredCallback;
		internal static string s_DataPath = "";
		internal static string s_PersistentDataPath = "";
		internal static string s_LoadedLevelName = "";
		internal static int s_LoadedLevel;

		public static event LogCallback logMessageReceived;

		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static string dataPath { get { return s_DataPath; } }
		public static string persistentDataPath { get { return s_PersistentDataPath; } }
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static string bundleIdentifier { get; set; } = "com.dralavia.horsefarm";
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
		public static bool isLoadingLevel { get { return SceneManagement.SceneManager.s_Loading > 0; } }
		public static string loadedLevelName { get { return s_LoadedLevelName; } }

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			if (s_RegisteredCallback != null)
				s_RegisteredCallback(condition, stackTrace, type);
			if (logMessageReceived != null)
				logMessageReceived(condition, stackTrace, type);
		}

		[Obsolete("Application.RegisterLogCallback is deprecated. Use Application.logMessageReceived instead.")]
		public static void RegisterLogCallback(LogCallback handler)
		{
			s_RegisteredCallback = handler;
		}

		public static void Quit()
		{
			// Only a flag on StandIn is raised here, whereas Unity's player shuts itself down on
			// Quit.
			StandIn.s_QuitRequested = true;
		}

		public static void OpenURL(string url)
		{
			// The address is only written to the log, whereas Unity opens it in the system's
			// browser.
			Debug.Log("Application.OpenURL: " + url);
		}

		public static void ExternalCall(string functionName, params object[] args)
		{
			// Only logged, whereas Unity's web player calls this function in the page's
			// JavaScript.
			Debug.Log("Application.ExternalCall: " + functionName);
		}

		public static void ExternalEval(string script)
		{
			Debug.Log("Application.ExternalEval: " + script);
		}
	}
}
