/*
 * Turns a RectTransform into a pixel-space clip rectangle and publishes it as the global shader
 * vector _GlobalCGuiScis, normalized to a -1 to 1 range around the screen center. Awake computes
 * it once, also in edit mode; UpdateClipRect can be called again whenever the rect changes.
 */
using System.Collections.Generic;
using UnityEngine;

// this is for static, many obscure gui-things and huge performance boosts

[ExecuteInEditMode]
public class CCombinedGuiScissorHelper : MonoBehaviour
{
    public RectTransform m_StaticScissorRect;

    private Vector4 m_ShaderRect;
    private Rect m_VisibleRect;

    public List<GameObject> m_Templates = new List<GameObject>();
    public List<Material>   m_ScissorMats = new List<Material>();

    public string m_ScisDefaultPrefix = "DRALAVIA-UI-Scis";
    public string m_ScisGuiPrefix = "DRALAVIA-UI-ScisCGui";

    private void Awake()
    {
        UpdateClipRect();
    }


    public void UpdateClipRect()
    {
        // NOTE: im pretty sure this wont be valid, when we move our asset..
        //       Lets ignore that for now, since its such a performance boost! ;-)
        if (m_StaticScissorRect != null)
        {
            UpdateClipRect(ConstructHelper(m_StaticScissorRect));
            Shader.SetGlobalVector("_GlobalCGuiScis", m_ShaderRect);
        }
    }
    
    private Rect ConstructHelper(RectTransform _Element)
    {
        // The rect is in local units; scaling by the parent Canvas's scaleFactor and adding the
        // element's position gives pixel coordinates.
        Rect box = _Element.rect;
        
        Canvas c = CUnityUtils.FindScriptInParent<Canvas>(_Element.gameObject);
        box.position *= c.scaleFactor;
        box.width *= c.scaleFactor;
        box.height *= c.scaleFactor;

        box.position += (Vector2)_Element.position;
        return box;
    }


    private void UpdateClipRect(Rect _VisibleRect)
    {
        m_VisibleRect = _VisibleRect;
        
        // Each edge is divided by half of CCameraCombiner.ScreenSize and then reduced by 1.
        // Example: width 1920 gives 960, so xMin 480 maps to -0.5 and xMax 1920 maps to 1.0.
        Vector2 TaskbarSize = CCameraCombiner.ScreenSize * 0.5f;

        m_ShaderRect = new Vector4();
        m_ShaderRect.x = m_VisibleRect.xMin / TaskbarSize.x;
        m_ShaderRect.y = m_VisibleRect.xMax / TaskbarSize.x;

        m_ShaderRect.z = m_VisibleRect.yMin / TaskbarSize.y;
        m_ShaderRect.w = m_VisibleRect.yMax / TaskbarSize.y;

        m_ShaderRect.x -= 1.0f;
        m_ShaderRect.y -= 1.0f;

        m_ShaderRect.z -= 1.0f;
        m_ShaderRect.w -= 1.0f;
    }
}
