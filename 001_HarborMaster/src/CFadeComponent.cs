/*
 * Sets the alpha of the Graphic on the same GameObject from a fade value, and inverts the value
 * when m_VisibleInIsoMap is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class CFadeComponent : MonoBehaviour {
    public bool m_VisibleInIsoMap = false;
    private Graphic m_GfxElement;

    public Graphic GfxElement
    {
        get
        {
            if (m_GfxElement == null)
            {
                m_GfxElement = GetComponent<Graphic>();
            }
            return m_GfxElement;
        }
    }

    public void SetFade(float _Fade)
    {
        Graphic gfx = GfxElement;
        if (gfx != null)
        {
            float fade = _Fade;
            // Example: a fade of 0.25 gives alpha 0.75 when the flag is set and 0.25 otherwise.
            if (m_VisibleInIsoMap)
            {
                fade = 1.0f - _Fade;
            }
            Color col = gfx.color;
            col.a = fade;
            gfx.color = col;
        }
    }
}
