/*
 * Turns a GUI-space rectangle into a normalized scissor vector and swaps matching renderer shaders
 * for scissored variants that receive it as _ScissorRect. Either constructor computes the
 * rectangle at once, so Apply can follow directly, and UpdateClipRect can be called again to move
 * it before reapplying. The scissored shaders are looked up by name and cached in static fields
 * shared by every instance. CheckElementVisible tests against the unnormalized rectangle kept
 * alongside.
 */
using System;
using UnityEngine;

public class CClippingSettings
{
  #region Member

  /// <summary>
  /// Rectangle coordinates are divided by this reference resolution to get shader-space values.
  /// </summary>
  const int REFERENCE_SIZE_X = 640;
  const int REFERENCE_SIZE_Y = 360;

  /// <summary>
  /// Holds xMin, xMax, yMin, yMax in that order, each divided by the reference size.
  /// </summary>
  private Vector4 m_ShaderRect;
  private Rect m_VisibleRect;

  private static Shader s_ShaderBlendVertexColor;
  private static Shader s_ShaderPremulVertexColor;
  /// <summary>
  /// These two are configured in UpdateClipRect like the others.
  /// </summary>
  private static Shader s_ShaderTextShader2Colors;
  private static Shader s_ShaderTextShaderRemoveOutline;
  private static Shader s_ShaderPackedTextMeshOutlineRemoved;
  private static Shader s_ShaderPackedTextMeshOutlined;

  #endregion Member

  #region Construction and Destruction
  
  public CClippingSettings(CGuiElement _Element)
  {
    UpdateClipRect(_Element);
  }

  public CClippingSettings(Rect _VisibleRect,CGuiScreen _screen)
  {
    UpdateClipRect(_VisibleRect,_screen);
  }

  #endregion Construction and Destruction

  #region Methods
  
  /// <summary>
  /// Builds a rectangle from the element's centre (anchor plus position) and its unscaled size,
  /// with x and y at the minimum corner.
  /// </summary>
  private static Rect ConstructHelper(CGuiElement _Element)
  {
    Vector3 CenterPos = _Element.GetRelativeAnchor();
    CenterPos += _Element.transform.position;

    CenterPos.x = CenterPos.x - (_Element.Size.x) * 0.5f;
    CenterPos.y = CenterPos.y - (_Element.Size.y) * 0.5f;

    Rect VisibleRect = new Rect(CenterPos.x, CenterPos.y, _Element.Size.x, _Element.Size.y);

    return VisibleRect;
  }

  public void UpdateClipRect(CGuiElement _Element)
  {   
    CGuiScreen Screen = _Element.GetScreen();
    Rect VisibleRect = ConstructHelper(_Element);

    UpdateClipRect(VisibleRect, Screen);
  }
  
  /// <summary>
  /// With camera adjustment on, a rect from (64, 36) to (320, 180) becomes (0.1, 0.5, 0.1, 0.5).
  /// With it off, the y divisor is multiplied by the GUI scale's y, so a scale of 2 divides by 720,
  /// and both x values are also divided by the correction factor's x.
  /// </summary>
  public void UpdateClipRect(Rect _VisibleRect,CGuiScreen _screen)
  {       
    bool CamAdjusted = _screen.DoCamAdjustment;
    Vector2 ScreenScale = _screen.GetGuiScalingFactor();
    Vector3 CamCorrection = _screen.GetCorrectionFactor();
    
    m_VisibleRect = _VisibleRect;

    Vector2 ScreenCorrection = new Vector2(REFERENCE_SIZE_X, REFERENCE_SIZE_Y);
    if (CamAdjusted == false)
    {
      ScreenCorrection.y *= ScreenScale.y;
    }

    m_ShaderRect = new Vector4();
    m_ShaderRect.x = _VisibleRect.xMin / ScreenCorrection.x;
    m_ShaderRect.y = _VisibleRect.xMax / ScreenCorrection.x;

    if (CamAdjusted == false)
    {
      m_ShaderRect.x = m_ShaderRect.x / CamCorrection.x;
      m_ShaderRect.y = m_ShaderRect.y / CamCorrection.x;
    }

    m_ShaderRect.z = _VisibleRect.yMin / ScreenCorrection.y;
    m_ShaderRect.w = _VisibleRect.yMax / ScreenCorrection.y;

    
    // Lookups run on every update but only query shaders whose cached field is still null.
    ConfigureShader(ref s_ShaderBlendVertexColor, "dralavia/ScissoredBlendVertexColor");
    ConfigureShader(ref s_ShaderPremulVertexColor, "dralavia/ScissoredPremulVertexColor");    
    ConfigureShader(ref s_ShaderPackedTextMeshOutlineRemoved, "dralavia/ScissoredPackedTextMeshOutlineRemoved");
    ConfigureShader(ref s_ShaderPackedTextMeshOutlined, "dralavia/ScissoredPackedTextMeshOutlined");
    ConfigureShader(ref s_ShaderTextShader2Colors, "dralavia/ScissoredBlendShader2Colors");
    ConfigureShader(ref s_ShaderTextShaderRemoveOutline, "dralavia/ScissoredTextShaderRemoveOutline");
  }

  public void Apply(GameObject _Target)
  {
    if (_Target != null)
    {
      // Each renderer's shader name is matched by substring, first hit wins; the scissored names
      // contain the same substrings, so a renderer already converted is matched again and just
      // gets the new rectangle. Using material gives each renderer its own material instance, and
      // renderers with no match are left as they are.
      Renderer[] childs = _Target.GetComponentsInChildren<Renderer>();

      foreach (var item in childs)
      {
        if (item.sharedMaterial.shader.name.Contains("BlendVertexColor"))
        {
          item.material.shader = s_ShaderBlendVertexColor;          
          item.material.SetVector("_ScissorRect", m_ShaderRect);
        }
        else if (item.sharedMaterial.shader.name.Contains("PremulVertexColor"))
        {
          item.material.shader = s_ShaderPremulVertexColor;
          item.material.SetVector("_ScissorRect", m_ShaderRect);
        }
        else if (item.sharedMaterial.shader.name.Contains("BlendShader2Colors"))
        {
          item.material.shader = s_ShaderTextShader2Colors;
          item.material.SetVector("_ScissorRect", m_ShaderRect);
        }
        else if (item.sharedMaterial.shader.name.Contains("PackedTextMeshOutlineRemoved"))
        {
          item.material.shader = s_ShaderPackedTextMeshOutlineRemoved;
          item.material.SetVector("_ScissorRect", m_ShaderRect);
        }
        else if (item.sharedMaterial.shader.name.Contains("PackedTextMeshOutlined"))
        {
          item.material.shader = s_ShaderPackedTextMeshOutlined;
          item.material.SetVector("_ScissorRect", m_ShaderRect);
        }
        else if (item.sharedMaterial.shader.name.Contains("TextShaderRemoveOutline"))
        {
          item.material.shader = s_ShaderTextShaderRemoveOutline;
          item.material.SetVector("_ScissorRect", m_ShaderRect);
        }        
      }
    }
  }

  public bool CheckElementVisible(CGuiElement _Element)
  {
    if (_Element != null)
    {
      Vector3 ElementCenter = _Element.GetRelativeAnchor() + _Element.transform.position;

      float minX = ElementCenter.x - _Element.Size.x * 0.5f;
      float minY = ElementCenter.y - _Element.Size.y * 0.5f;

      float maxX = minX + _Element.Size.x;
      float maxY = minY + _Element.Size.y;

      // An axis counts as visible when either edge lies within the range; e.g. range 0 to 100 and
      // element -10 to 40 passes on x. An element overhanging both ends of a range fails that
      // axis.
      bool IsVisibleX = (minX >= m_VisibleRect.xMin && minX <= m_VisibleRect.xMax) ||
                        (maxX >= m_VisibleRect.xMin && maxX <= m_VisibleRect.xMax);

      bool IsVisibleY = (minY >= m_VisibleRect.yMin && minY <= m_VisibleRect.yMax) ||
                        (maxY >= m_VisibleRect.yMin && maxY <= m_VisibleRect.yMax);

      if (IsVisibleX && IsVisibleY)
      {
        return true;
      }
    }

    return false;
  }

  /// <summary>
  /// A missing shader stays null, so it is searched for and logged again on each update.
  /// </summary>
  private void ConfigureShader(ref Shader _Shader, string _ShaderName)
  {
    if (_Shader == null)
    {
      _Shader = Shader.Find(_ShaderName);
    }

    if (_Shader == null)
    {
      CDralaviaDebug.LogError("Could not find shader! (" + _ShaderName + ")", CDralaviaLogType.CIT_PROJECT);
    }
  }

  #endregion Methods
}
