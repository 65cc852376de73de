using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Clips the UI under its rect (a scroll view's viewport): graphics lying wholly outside the rect
/// are culled. Content changes set NeedsApply, and the clipping is applied again in the next
/// LateUpdate; ApplyAll applies it at once.
/// </summary>
public class CUGuiClippingMask : MonoBehaviour
{
    private bool m_bNeedsApply = true;

    public bool NeedsApply
    {
        get { return m_bNeedsApply; }
        set { m_bNeedsApply = value; }
    }

    void LateUpdate()
    {
        if (m_bNeedsApply)
        {
            ApplyAll();
        }
    }

    public void ApplyAll()
    {
        m_bNeedsApply = false;

        RectTransform maskRect = transform as RectTransform;
        if (maskRect == null)
        {
            return;
        }
        Rect clipRect = GetWorldRect(maskRect);

        foreach (MaskableGraphic graphic in GetComponentsInChildren<MaskableGraphic>(true))
        {
            if (graphic.transform == transform)
            {
                continue;
            }
            graphic.canvasRenderer.cull = !clipRect.Overlaps(GetWorldRect(graphic.rectTransform));
        }
    }

    private static Rect GetWorldRect(RectTransform _rectTransform)
    {
        Vector3[] corners = new Vector3[4];
        _rectTransform.GetWorldCorners(corners);
        // Corner 0 is bottom left, corner 2 top right.
        return Rect.MinMaxRect(corners[0].x, corners[0].y, corners[2].x, corners[2].y);
    }
}
