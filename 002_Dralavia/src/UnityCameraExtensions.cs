using UnityEngine;

/// <summary>
/// Camera helpers of the Dralavia framework.
/// </summary>
public static class UnityCameraExtensions
{
	/// <summary>
	/// Switches the camera and every camera below it in the hierarchy on or off, so the UI those
	/// cameras show is shown or hidden with it.
	/// </summary>
	public static void SetEnabledDralavia(this Camera _Camera, bool _bEnabled)
	{
		foreach (Camera camera in _Camera.GetComponentsInChildren<Camera>(true))
		{
			camera.enabled = _bEnabled;
		}
	}
}
