using UnityEngine;
#pragma warning disable 1591

public class CGlobalsBase
{
	// debug console can be enabled here for release builds, if you need it
	//  (no debug console on mobile)
	public const bool KGF_Debug_Console			= false ;
	public const bool KGF_Debug_AdminMenu		= false ;

	// debug instant login can be enabled here for release buildlo, if you need it
	public const bool KGF_Debug_InstantLogin		= false ;

	public const int   TargetScreenX =         1280;
	public const int   TargetScreenY =         720;

    // work is done in each frame while this is shown.
    public const int SCREEN_DARKEN_TIMEOUT = 300;

    /// <summary>
    /// Orthographic camera sizes are half the view height in world units.
    /// </summary>
    public const float TargetOrthoSize = 64.0f;
    public const float OrthoSizeNormal = 64.0f;

	public const float CameraDepthGame = -5.0f; //z depth for the game objects to be displayed in ingame

	// GUI constants
	public const float GUIOrthoSize = 384.0f;

	public const float TargetPhysicsDepth = 0.5f; //z depth of terrain

	public const int MaxTextureSize = 2048;

    // Layout layers (overlapping GUi cameras)
    const int LayoutLayerFirst = 16;   // Layouts can be put anywhere
    /// <summary>
    /// Layers 16 to 30 are handed out. The flag array holds 16 entries and the last one is never
    /// used.
    /// </summary>
    const int LayoutLayerLast = 30;    // Layer 31 is used by menu GUI
    public const float LayoutCameraDepthDefault = 20.0f;

	private static bool[] s_UsedLayers = new bool[16];

	/// <summary>
	/// Returns the lowest unlocked layout layer. When all 15 are locked, it falls back to 31, which
	/// is shared with the menu GUI and not tracked.
	/// </summary>
	public static int GetAndLockLayoutLayer()
	{
		for (int i=LayoutLayerFirst; i<=LayoutLayerLast; i++)
		{
			if (s_UsedLayers[i-LayoutLayerFirst] == false)
			{
				s_UsedLayers[i-LayoutLayerFirst] = true;
				return i;
			}
		}
		CDralaviaDebug.LogError("No more layout layers available");
		return 31; // menu layer!
	}

	/// <summary>
	/// Only releases a layer that this class handed out and that is still locked. Releasing 31 is
	/// logged as an error.
	/// </summary>
	public static void FreeLockedLayoutLayer(int _Layer)
	{
		if ((_Layer >= LayoutLayerFirst) && (_Layer <= LayoutLayerLast) && (s_UsedLayers[_Layer-LayoutLayerFirst] == true))
		{
			s_UsedLayers[_Layer-LayoutLayerFirst] = false;
		}
		else
		{
			CDralaviaDebug.LogError("Layout Layer " + _Layer + " is not locked at this time or an invalid layer!");
		}
	}

	/// <summary>
	/// Layer number to Unity culling mask bit. For example, layer 16 gives 65536.
	/// </summary>
	public static int ConvertLayerToMask(int _iLayer)
	{
        return 1 << _iLayer;
	}





}
