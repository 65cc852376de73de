using UnityEngine;

/// <summary>
/// Holds the camera the game draws its world with.
/// </summary>
public static class CCamera
{
	public static Camera MainCamera { get; set; }
}
