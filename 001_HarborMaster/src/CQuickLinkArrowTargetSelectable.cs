/*
 * Adapts a UI Button or Toggle as a quick-link arrow target. InitSelectable stores the selectable
 * and its offset settings, hooks the control's click or value-changed event so a press reaches
 * HandleArrowTargetClicked, and looks up a Canvas above the control. Each Update sets arrow
 * visibility from activeInHierarchy and places the arrow from the rect's world corners, converting
 * to screen space for camera canvases, before base.Update runs. DeInit removes the listeners added
 * by InitSelectable.
 */
using UnityEngine.UI;

public class CQuickLinkArrowTargetSelectable : CQuickLinkArrowTargetBase
{
    private Selectable m_Selectable = null;
    private EUGuiEvents m_EventFlags = 0;
    /// <summary>
    /// Kept so DeInit can pass RemoveListener the same delegate instance that was added; a freshly
    /// built delegate would not match.
    /// </summary>
    private UnityEngine.Events.UnityAction m_RegisteredOnClick = null;
    private UnityEngine.Events.UnityAction<bool> m_RegisteredOnChanged = null;
    private UnityEngine.Canvas m_TargetCanvas = null;
    /// <summary>
    /// Letters L, R, B and T, in either case, pick the edges the arrow moves toward; an empty
    /// string means the transform position is used.
    /// </summary>
    private string m_szOffset = string.Empty;
    /// <summary>
    /// Scales the edge offset from the rect centre: 1 puts the arrow on the edge, 0.7 puts it 70%
    /// of the way there.
    /// </summary>
    private float m_fOffsetFactor = 1.0f;

    public override EQuickLinkArrowTargetType TargetType
    {
        get
        {
            return EQuickLinkArrowTargetType.UI_BUTTON;
        }
    }

    public EUGuiEvents EventFlags
    {
        get
        {
            return m_EventFlags;
        }
        set
        {
            m_EventFlags = value;
        }
    }

    public override bool IsAnyPopupLogicAbove()
    {
        if (m_Selectable == null)
        {
            return false;
        }
        return HarborMaster.CMiscUtils.IsAnyPopupLogicAbove(m_Selectable.gameObject.transform);
    }

    /// <summary>
    /// A null selectable returns early and leaves any earlier state in place.
    /// </summary>
    public void InitSelectable(Selectable _selectable, string _szOffset, float _fFactor, float _fRotation)
    {
        if (_selectable == null)
        {
            return;
        }

        m_Selectable = _selectable;
        m_szOffset = _szOffset;
        m_fOffsetFactor = _fFactor;
        m_fOffsetRotate = _fRotation;

        if (m_Selectable as Button != null)
        {
            m_RegisteredOnClick = delegate() { OnButtonClicked(); };

            (m_Selectable as Button).onClick.AddListener(m_RegisteredOnClick);
        }
        if (m_Selectable as Toggle != null)
        {
            // The handler ignores the toggle's new value, so switching on and switching off both
            // count as a click.
            m_RegisteredOnChanged = delegate(bool a) { OnValueChanged(true); };

            (m_Selectable as Toggle).onValueChanged.AddListener(m_RegisteredOnChanged);
        }
        m_TargetCanvas = CUnityUtils.FindScriptInParent<UnityEngine.Canvas>(m_Selectable.gameObject);
    }

    public override void DeInit()
    {
        if (m_Selectable as Button != null && m_RegisteredOnClick != null)
        {
            (m_Selectable as Button).onClick.RemoveListener(m_RegisteredOnClick);
        }

        if (m_Selectable as Toggle != null && m_RegisteredOnChanged != null)
        {
            (m_Selectable as Toggle).onValueChanged.RemoveListener(m_RegisteredOnChanged);
        }

        m_Selectable = null;
        m_RegisteredOnClick = null;
        base.DeInit();
    }

    public override void Update(CIsoPositionSyncer _Syncer)
    {
        // check isActive if we should show the arrow
        m_bArrowVisible = (m_Selectable != null) ? m_Selectable.gameObject.activeInHierarchy : false;

        // offset calc begins
        if (m_Selectable != null)
        {
            UnityEngine.RectTransform rectTrans = m_Selectable.GetComponent<UnityEngine.RectTransform>();

            if (rectTrans != null && !string.IsNullOrEmpty(m_szOffset))
            {
                UnityEngine.Vector3 vOffset = UnityEngine.Vector3.zero;
                // Counts matched letters. Example: a rect spanning x 0..100 and y 0..40 has its
                // centre at (50,20). "RT" adds (50,0) for the right edge and (0,20) for the top
                // edge, giving (50,20); with factor 0.7 that becomes (35,14), so the arrow sits at
                // (85,34). "LR" cancels out to the centre.
                int iXY = 0;

                // four corner vesctors of the rect
                UnityEngine.Vector3[] corners = new UnityEngine.Vector3[4]
                {
                        UnityEngine.Vector3.zero,
			            UnityEngine.Vector3.zero, 
                        UnityEngine.Vector3.zero,
                        UnityEngine.Vector3.zero 
                };

                // fetch corners
                rectTrans.GetWorldCorners(corners);

                // center point
                UnityEngine.Vector3 vCenter = (corners[0] + corners[1] + corners[2] + corners[3]) / 4;

                // add left corners => move to left edge center
                if (m_szOffset.Contains("L") || m_szOffset.Contains("l"))
                {
                    // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so
                    // corners 0 and 1 form the left edge.
                    vOffset += (corners[0] + corners[1]) * 0.5f;
                    vOffset -= vCenter;
                    iXY++;
                }

                // add right corners => move to right edge center
                if (m_szOffset.Contains("R") || m_szOffset.Contains("r"))
                {
                    vOffset += (corners[2] + corners[3]) * 0.5f;
                    vOffset -= vCenter;
                    iXY++;
                }

                // add bottom corners => move to bottom edge center
                if (m_szOffset.Contains("B") || m_szOffset.Contains("b"))
                {
                    vOffset += (corners[0] + corners[3]) * 0.5f;
                    vOffset -= vCenter;
                    iXY++;
                }

                // add top corners => move to top edge center
                if (m_szOffset.Contains("T") || m_szOffset.Contains("t"))
                {
                    vOffset += (corners[1] + corners[2]) * 0.5f;
                    vOffset -= vCenter;
                    iXY++;
                }

                // test if there were any offset info in the string
                if (iXY > 0)
                {
                    // center of edges
                    m_ArrowPosition = vOffset * m_fOffsetFactor + vCenter;
                }
                else
                {   // no info -> just use transform pos
                    // The string held none of the four letters.
                    m_ArrowPosition = m_Selectable.gameObject.transform.position;
                }
            }
            else
            {   // no trans-rect or no offset info in the string
                m_ArrowPosition = m_Selectable.gameObject.transform.position;
            }

            // camera canvas => convert to screen position
            if (m_TargetCanvas != null && m_TargetCanvas.renderMode == UnityEngine.RenderMode.ScreenSpaceCamera)
            {
                // Only camera-space canvases are converted; other render modes keep the world
                // position computed above.
                m_ArrowPosition = m_TargetCanvas.worldCamera.WorldToScreenPoint(m_ArrowPosition);
            }
        }

        // Runs last so the base sees this frame's visibility and position.
        base.Update(_Syncer);
    }

    private void OnButtonClicked()
    {
        HandleArrowTargetClicked();
    }

    private void OnValueChanged(bool _val)
    {
        HandleArrowTargetClicked();
    }
}
