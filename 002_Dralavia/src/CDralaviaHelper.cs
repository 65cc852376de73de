/*
 * Static pass-throughs that forward texture size, loading screen, loading indicator and memory
 * queries to CAndroidHelper, adding no logic.
 */
using UnityEngine;

public class CDralaviaHelper {
	
	// Get Max Supported Texture Size
	static public int GetMaxSupportedTextureSize()
	{
		return CAndroidHelper.GetMaxSupportedTextureSize();
	}
	
	static public void ShowLoadingScreen(bool _Show)
	{
		CAndroidHelper.ShowLoadingScreen(_Show);
	}
	
	static public long GetMemFree()
	{
		return CAndroidHelper.GetMemFree();
	}
	
	static public long GetMemTotal()
	{
		return CAndroidHelper.GetMemTotal();
	}
	
	static public void SetLoadingIndicatorPos(float _PosX, float _PosY)
	{
		CAndroidHelper.SetLoadingIndicatorPos(_PosX, _PosY);
	}
}
