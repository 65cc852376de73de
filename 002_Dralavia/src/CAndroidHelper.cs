/*
 * Exposes static wrappers around functions of the native library nativeglhelperjavabridge. They
 * query the maximum texture size and free and total memory, show or hide a loading screen, and
 * move its indicator. Each wrapper only calls its extern counterpart and passes its result back
 * unchanged, and the class keeps no state of its own.
 */
using UnityEngine;
using System;
using System.Reflection;					// Obfuscation

/// <summary>
/// C android helper.
/// shows the configured loading screen, or a default one.
/// </summary>
class CAndroidHelper
{
	/// <summary>
	/// These externs are bound by P/Invoke on first call, so a missing native library only surfaces
	/// then, as a DllNotFoundException.
	/// </summary>
	[System.Reflection.Obfuscation(Feature = "renaming")]
	[System.Runtime.InteropServices.DllImport ("nativeglhelperjavabridge")]
	private static extern int _GetMaxSupportedTextureSize();

	[System.Reflection.Obfuscation(Feature = "renaming")]
	[System.Runtime.InteropServices.DllImport ("nativeglhelperjavabridge")]
	private static extern void _ShowLoadingScreen (bool _Show);

	[System.Reflection.Obfuscation(Feature = "renaming")]
	[System.Runtime.InteropServices.DllImport ("nativeglhelperjavabridge")]
	private static extern Int64 _GetMemFree ();
	
	[System.Reflection.Obfuscation(Feature = "renaming")]
	[System.Runtime.InteropServices.DllImport ("nativeglhelperjavabridge")]
	private static extern Int64 _GetMemTotal ();
	
	[System.Reflection.Obfuscation(Feature = "renaming")]
	[System.Runtime.InteropServices.DllImport ("nativeglhelperjavabridge")]
	private static extern void _SetIndicatorPosition (float _PosX, float _PosY);

	public static int GetMaxSupportedTextureSize()
	{
		return _GetMaxSupportedTextureSize ();
	}

	public static void ShowLoadingScreen (bool _Show)
	{
		_ShowLoadingScreen (_Show);
	}

	public static Int64 GetMemFree()
	{
		return _GetMemFree ();
	}

	public static Int64 GetMemTotal()
	{
		return _GetMemTotal ();
	}

	public static void SetLoadingIndicatorPos(float _PosX, float _PosY)
	{
		_SetIndicatorPosition(_PosX, _PosY);
	}
}
