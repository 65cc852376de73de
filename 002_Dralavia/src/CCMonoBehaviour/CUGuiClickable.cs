/*
 * Draws nothing, since OnFillVBO adds no vertices, yet still acts as a pointer target: Raycast
 * ignores the point and camera and returns AllowRaycast, so the whole rectangle catches hits
 * unless that flag is cleared.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Rendering;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CCMonoBehaviour
{
  [dralaviaCreateWrapper]
  public class CUGuiClickable : UnityEngine.UI.Graphic
  {
    #region Member

    private bool m_AllowRaycast = true;

    #endregion

    #region Properties

    public bool AllowRaycast
    {
      get { return m_AllowRaycast; }
      set { m_AllowRaycast = value; }
    }

    #endregion

    #region Methods

    override public bool Raycast(Vector2 sp, Camera eventCamera)
    {
      return m_AllowRaycast;
    }

    protected override void OnFillVBO(List<UIVertex> vbo)
    {

    }

    #endregion
  }
}
