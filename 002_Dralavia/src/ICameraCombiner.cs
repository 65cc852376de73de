using UnityEngine;

/// <summary>
/// Combines the registered cameras into one picture.
/// </summary>
public interface ICameraCombiner
{
	void RegisterCamera(Camera camera);
	void DeregisterCamera(Camera camera);
	void EnableRendering(bool _bEnableRendering);
	void SetFadeValue(float _Fade);
}
