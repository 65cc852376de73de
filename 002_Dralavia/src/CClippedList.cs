/*
 * List that scissors its elements to its own rectangle widened by four paddings. Start builds a
 * CClippingSettings from that rectangle, each appended element's renderers then get scissored
 * shaders from it, and OnResolutionChanged rebuilds the rectangle and reapplies it to every held
 * element. Start has to run before AppendElement, which uses the settings without a null check.
 */
using UnityEngine;

public class CClippedList<T> : CFixedDragAndDropList<T> where T : CGuiElement
{
  #region Member

  private CClippingSettings m_ClippingSettings;

  /// <summary>
  /// The padding setters only mark the list dirty; the clip rectangle picks up new values at the
  /// next Start or OnResolutionChanged.
  /// </summary>
  [SerializeField]
  private float m_VisiblePaddingLeft;
  [SerializeField]
  private float m_VisiblePaddingright;
  [SerializeField]
  private float m_VisiblePaddingTop;
  [SerializeField]
  private float m_VisiblePaddingBottom;

  #endregion

  #region Properties

  public float VisiblePaddingLeft
  {
    get { return m_VisiblePaddingLeft; }
    set 
    { 
      m_VisiblePaddingLeft = value;
      SetDirty();
    }
  }

  public float VisiblePaddingright
  {
    get { return m_VisiblePaddingright; }
    set 
    { 
      m_VisiblePaddingright = value;
      SetDirty();
    }
  }

  public float VisiblePaddingTop
  {
    get { return m_VisiblePaddingTop; }
    set 
    { 
      m_VisiblePaddingTop = value;
      SetDirty();
    }
  }

  public float VisiblePaddingBottom
  {
    get { return m_VisiblePaddingBottom; }
    set 
    { 
      m_VisiblePaddingBottom = value;
      SetDirty();
    }
  }

  #endregion

  #region Methods
  
  public override void Start()
  {
    base.Start();
    UpdateClipRect();
  }

  /// <summary>
  /// Shifts the world centre by half the scaled size to the minimum corner, then widens by the
  /// paddings; e.g. centre x 100, Size.x 200, scale 1, left and right padding 10 give xMin -10 and
  /// width 220.
  /// </summary>
  private void UpdateClipRect()
  {
    Vector3 CenterPos = GetRelativeAnchor();
    CenterPos += gameObject.transform.position;

    CenterPos.x = CenterPos.x - 0.5f * Size.x * gameObject.transform.lossyScale.x;
    CenterPos.y = CenterPos.y - 0.5f * Size.y * gameObject.transform.lossyScale.y;

    Rect VisibleRect = new Rect((CenterPos.x - VisiblePaddingLeft), 
                                (CenterPos.y - VisiblePaddingTop), 
                                (Size.x + VisiblePaddingLeft + VisiblePaddingright) * gameObject.transform.lossyScale.x,
                                (Size.y + VisiblePaddingBottom + VisiblePaddingTop) * gameObject.transform.lossyScale.y);

    // Later calls update the same settings object rather than replacing it.
    if (m_ClippingSettings == null)
    {
      CGuiScreen Screen = this.GetScreen();
      m_ClippingSettings = new CClippingSettings(VisibleRect,Screen);
    }
    else
    {
      CGuiScreen Screen = this.GetScreen();
      m_ClippingSettings.UpdateClipRect(VisibleRect, Screen);
    }
  }

  public void AppendElement(T element)
  {
    this.AppendElement(element, true);
  }

  public override void AppendElement(T element, bool _addLast)
  {
    if (element != null)
    {     
      m_ClippingSettings.Apply(element.gameObject);
    }        

    base.AppendElement(element, _addLast);
  }

  public override void OnResolutionChanged()
  {
    base.OnResolutionChanged();
    UpdateClipRect();

    foreach (var element in m_Elements)
    {
      var child = element as CGuiElement;        
      m_ClippingSettings.Apply(child.gameObject);
    }
  }

  public override void ScreenUpdate()
  {
    base.ScreenUpdate();
  }

  #endregion
}
