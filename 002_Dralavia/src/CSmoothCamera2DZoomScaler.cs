using UnityEngine;

/// <summary>
/// only implemented scaling for uniform style
/// </summary>
public class CSmoothCamera2DZoomScaler : MonoBehaviour
{
    public float ScaleFactor = 1.0f;

    void LateUpdate()
    {
        // Grows the object as the camera zooms in: at OrthoSize = OrthoSizeMax/2 the scale is 2 *
        // ScaleFactor.
        float scale = CCamera2DSmooth.Instance.OrthoSizeMax / CCamera2DSmooth.Instance.OrthoSize * ScaleFactor;
        transform.localScale = new Vector3(scale, scale, scale);
    }
}
