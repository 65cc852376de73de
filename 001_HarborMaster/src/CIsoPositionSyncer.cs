/*
 * Keeps a UI element over a point in the world by converting a world position to canvas
 * coordinates each LateUpdate and writing the result to the element's RectTransform. The point
 * comes from a sync target, or from a fixed position when no valid target is set.
 */
using System.Reflection;
using UnityEngine;

[Obfuscation(Exclude = true)]
public class CIsoPositionSyncer : MonoBehaviour
{
    CUGuiScreen m_Screen = null;
    ISyncTarget m_SyncToVisual = null;
    bool m_bUseFlipPosition = false;
    Vector3 m_SyncToPosition = Vector3.zero;
    bool m_SyncEnabled = true;

    public ISyncTarget SyncToVisual
    {
        get { return m_SyncToVisual; }
        // Assigning a target resets the flip flag, so UseFlipPosition must be set after
        // SyncToVisual.
        set { m_SyncToVisual = value;  m_bUseFlipPosition = false; }
    }

    public bool UseFlipPosition
    {
        get { return m_bUseFlipPosition; }
        set { m_bUseFlipPosition = value; }
    }

    public Vector3 SyncToPosition
    {
        get { return m_SyncToPosition; }
        // A fixed position clears the target, which makes Sync fall back to this position.
        set { m_SyncToPosition = value; m_SyncToVisual = null; m_bUseFlipPosition = false; }
    }

    public bool SyncEnabled
    {
        get { return m_SyncEnabled; }
        set { m_SyncEnabled = value; }
    }

	public void LateUpdate ()
	{
        if (m_SyncEnabled)
        {
            RectTransform myRectTransform = GetComponent<RectTransform>();
            myRectTransform.localPosition = Sync();
        }
	}

    public bool IsSyncTargetValid()
    {
        // Equals(null) also catches a destroyed Unity object behind the interface, whose reference
        // is still non-null.
        return (m_SyncToVisual != null && !m_SyncToVisual.Equals(null));
    }

    public Vector3 Sync()
    {
        Vector3 syncPosition;
        if(IsSyncTargetValid())
        {
            syncPosition = m_SyncToVisual.GetClaimPosition();
            // The flip position replaces the claim position only for CVisualGridObject targets;
            // any other target ignores the flag.
            if (m_bUseFlipPosition && m_SyncToVisual is CVisualGridObject)
            {
                syncPosition = (m_SyncToVisual as CVisualGridObject).FlipObjectPosition;
            }
        }
        else
        {
            syncPosition = m_SyncToPosition;
        }


        if (m_Screen == null)
        {
            m_Screen = CUGuiScreen.GetScreen(transform);
        }

        if (m_Screen && CHorseFarmCamera.CurrentCam != null)
        {
            Vector2 position = m_Screen.WorldToCanvas(syncPosition, CHorseFarmCamera.CurrentCam);
            return new Vector3(position.x, position.y, 0.0f);
        }

        // Zero is returned when no screen or current camera is found.
        return Vector3.zero;
    }
}
