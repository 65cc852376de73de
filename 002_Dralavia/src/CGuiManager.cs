/*
 * Tracks the screen resolution each frame and, when it changes, moves every
 * CGuiPositionAdjComponent so it keeps its distance from the nearest screen edge. Each position is
 * first mapped back to the fixed design space (half size 640 x 360) using the old half sizes, then
 * forward again using the newly computed virtual half size. After moving the components it
 * notifies every CGuiScreen and then the OnResolutionChanged subscribers. It also keeps the
 * strongest button state reported since the last update, and exposes the aspect correction and GUI
 * scaling factors that screens read through the static Instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class CGuiManager : CDralaviaManagerBase
{
    /// <summary>
    /// Set in OnAddManager and cleared in OnRemoveManager. CGuiScreen dereferences it directly, so
    /// it must be set before screens ask for scaling or correction.
    /// </summary>
    private static CGuiManager m_Instance = null;

    /// <summary>
    /// Half of the design resolution; translations measure positions against these edges.
    /// </summary>
    private Vector3 m_vGuiResHalf = new Vector3(640, 360, 0);
    private Vector3 m_vScreenResolution;
    private float m_fScreenAspect = 1.0f;
    /// <summary>
    /// x is the screen aspect divided by 16:9 and y stays 1; e.g. 1024x768 gives x = 1.333 / 1.778
    /// = 0.75.
    /// </summary>
    private Vector3 m_vBaseCorrectionFactor;
    /// <summary>
    /// Half of the current virtual GUI area: height 360 widened by the screen aspect, then
    /// multiplied by TargetGuiScalingFactor.
    /// </summary>
    private Vector3 m_vGuiResHalfVirt;

    /// <summary>
    /// Highest-valued state reported since the last update; reset to STATE_NORMAL at the start of
    /// each OnUpdateManager.
    /// </summary>
    private CStateObjects.EState m_eButtonState;
    private bool m_bAnyButtonOver;

    /// <summary>
    /// When true, CalculateCorrectionFactors scales the GUI relative to a base resolution instead
    /// of leaving both factors at 1.
    /// </summary>
    public static bool PreventGuiScalingOnResolutionChange = false;

    /// <summary>
    /// Resolution the scaling is measured against; set to the current screen size the first time it
    /// is needed while its y is not yet positive.
    /// </summary>
    private Vector3 m_vGuiScalingBaseResolution;

    /// <summary>
    /// Countdown to a second recalculation pass: -1 means none is pending, and 0 triggers the pass
    /// in OnUpdateManager.
    /// </summary>
    private int m_CurrentRecalcValue = -1;
    private int m_RecalcDelayFrames = -1;
    private CDralaviaGenericDelegate<System.Action> m_OnResolutionChanged = new CDralaviaGenericDelegate<System.Action>();

    /// <summary>
    /// Public, but rewritten by every CalculateCorrectionFactors call, so values assigned from
    /// outside last only until the next recalculation.
    /// </summary>
    public Vector2 TargetGuiScalingFactor = new Vector2(1, 1);

    // Design-space position of the last translation per component, so the side of each axis is known on restore.
    private Dictionary<CGuiPositionAdjComponent, Vector3> m_TranslatedFrom = new Dictionary<CGuiPositionAdjComponent, Vector3>();

    //METHODS
    public void SetAnyButtonPressed(CStateObjects.EState _eState)
    {
        // Compares by the enum's integer value, so a lower state reported later cannot overwrite a
        // higher one reported earlier.
        if (((int)(_eState)) > ((int)(m_eButtonState)))
        {
            m_eButtonState = _eState;
        }
    }

    public bool IsAnyButtonPressed()
    {
        if (m_eButtonState == CStateObjects.EState.STATE_PRESSED)
        {
            return true;
        }

        return false;
    }

    public void SetAnyButtonOver(bool _over)
    {
        m_bAnyButtonOver = _over;
    }

    public bool IsAnyButtonOver()
    {
        // True for STATE_OVER and for any state whose integer value is higher, as taken from the
        // accumulated button state.
        if (((int)(m_eButtonState)) >= ((int)(CStateObjects.EState.STATE_OVER)))
        {
            return true;
        }

        return false;
    }
    public string GetInfo()
    {
        string info = "CGuiManager:" + "\n";

        return info;
    }

    //UPDATE
    protected override void OnAddManager()
    {
        m_Instance = this;

        // Computing here stores the current screen size, so the first update recalculates only if
        // the size has changed since.
        this.CalculateCorrectionFactors();
    }

    protected override void OnRemoveManager()
    {
        m_Instance = null;
    }

    protected override void OnUpdateManager(float aTimeElapsed)
    {
        // Clearing here means the state only reflects reports made after this update ran.
        m_eButtonState = CStateObjects.EState.STATE_NORMAL;
        m_bAnyButtonOver = false;

        // Also taken when the delayed countdown has reached 0, which gives a second pass some
        // frames after a resolution change.
        if (m_vScreenResolution.x != Screen.width
            || m_vScreenResolution.y != Screen.height
            || m_CurrentRecalcValue == 0)
        {
            // The half sizes from before the recalculation are kept because restoring must undo
            // the translation that was made with them.
            Vector3 srcGuiResHalf = m_vGuiResHalf;
            Vector3 srcGuiResHalfVirt = m_vGuiResHalfVirt;

            this.CalculateCorrectionFactors();

            // Every such component in the scene is moved, not only those under a particular
            // screen.
            CGuiPositionAdjComponent[] _components = GameObject.FindObjectsOfType<CGuiPositionAdjComponent>();

            for (int i = 0; i < _components.Length; i++)
            {
                // Restoring with the old half sizes yields the design-space position; translating
                // then applies the new half sizes and records that design position for the next
                // restore. E.g. design x = 600 stored as 440 under a virtual half width of 480 is
                // restored to 600, then placed at 600 for a virtual half width of 640.
                Vector3 pos = _components[i].transform.position;

                //1. Position korrigieren
                pos = this.RestoreTranslatedPosition(pos, srcGuiResHalf, srcGuiResHalfVirt, _components[i]);
                //2. Position neu berechnen
                pos = this.GetTranslatedPosition(pos, _components[i]);

                _components[i].transform.position = pos;
            }

            // Screens and subscribers are told only after all components have been moved.
            this.ResolutionChanged();

            // A pass triggered by the countdown does not re-arm it, so it cannot repeat; any other
            // pass restarts it at RecalcDelayFrames. E.g. with 3: it is set to 3 and decremented
            // to 2 this frame, then 1, then 0, and the pass three frames later ends at -1. A delay
            // of 0 or -1 never produces the extra pass.
            if (m_CurrentRecalcValue != 0)
            {
                m_CurrentRecalcValue = m_RecalcDelayFrames;
            }
        }

        // Stops at -1, the idle value.
        if (m_CurrentRecalcValue > -1)
        {
            m_CurrentRecalcValue--;
        }
    }

    internal void ResolutionChanged()
    {
        // Inform all Screens about resolution change
        CGuiScreen[] allScreens = GameObject.FindObjectsOfType<CGuiScreen>();
        // Screens are found by a scene search on each call, so screens on inactive objects are not
        // told.
        foreach(CGuiScreen screen in allScreens)
            screen.OnResolutionChanged();

        // The delegate is invoked only when Valid, and only after all screens have reacted.
        if ( m_OnResolutionChanged.Valid )
            m_OnResolutionChanged.Invoke();
    }

    //HELPERS
    private void CalculateCorrectionFactors()
    {
        int w = Screen.width;
        int h = Screen.height;

        m_vScreenResolution.x = (float)w;
        m_vScreenResolution.y = (float)h;

        // Matches the 640 x 360 design half size.
        float designAspect = 16.0f / 9.0f;

        //correction is always done with respect to the aspect
        m_fScreenAspect = m_vScreenResolution.x / m_vScreenResolution.y;

        //----------------------------------------------------------------
        //only if preventGuiScalingOnResolutionChange is true we 
        //have to calc the gui scaling factors
        if ( PreventGuiScalingOnResolutionChange )
        {
            // Example with base 1280x720 and screen 1920x1080: keepAspectFactor = 1.778 / 1.778 =
            // 1, so x = 1.5 and y = 1.5. In general x works out to h / base height, the same as y
            // (1024x768 against 1280x720 gives 0.8 / 0.75 = 1.067 = 768 / 720), so the GUI grows
            // uniformly with screen height.
            if(m_vGuiScalingBaseResolution.y > 0) 
            {
                float screenAspectAtInitTime = m_vGuiScalingBaseResolution.x / m_vGuiScalingBaseResolution.y;

                float keepAspectFactor = m_fScreenAspect / screenAspectAtInitTime;

                TargetGuiScalingFactor.x = (((float)w) / m_vGuiScalingBaseResolution.x) * (1.0f / keepAspectFactor);
                TargetGuiScalingFactor.y = ((float)h) / m_vGuiScalingBaseResolution.y;
            }
            else
            {
                //security
                m_vGuiScalingBaseResolution = new Vector3(w, h);

                // The resolution seen on this call becomes the base, so this call scales by 1 and
                // later calls scale relative to it.
                TargetGuiScalingFactor.x = 1.0f;
                TargetGuiScalingFactor.y = 1.0f;
            }
        }
        else
        {
            TargetGuiScalingFactor.x = 1.0f;
            TargetGuiScalingFactor.y = 1.0f;
        }

        // Example: at 1024x768 with factors 1 the virtual half size is (360 * 1.333, 360) = (480,
        // 360); at 1920x1080 with factors 1.5 it is (640 * 1.5, 540) = (960, 540), half the pixel
        // size.
        m_vGuiResHalfVirt = new Vector3(m_vGuiResHalf.y * m_fScreenAspect, m_vGuiResHalf.y, 0.0f);

        //the returned lower left corner of a custom viewport is in the lower left
        //corner of the viewport THEREFORE we have to multiply by the target gui scaling factor here
        m_vGuiResHalfVirt.x *= this.TargetGuiScalingFactor.x;
        m_vGuiResHalfVirt.y *= this.TargetGuiScalingFactor.y;

        //----------------------------------------------------------------
        //calc the correction factors
        float fCorrectionFactor = m_fScreenAspect / designAspect;

        // Only the width is corrected; y stays at 1.
        m_vBaseCorrectionFactor.x = fCorrectionFactor;
        m_vBaseCorrectionFactor.y = 1.0f;
    }

    /// <summary>
    /// Uses the current half sizes; OnUpdateManager calls the full overload with the values from
    /// before recalculation instead.
    /// </summary>
    public Vector3 RestoreTranslatedPosition(Vector3 _vPos, CGuiPositionAdjComponent _posAdjComponent)
    {
        return RestoreTranslatedPosition(_vPos, this.m_vGuiResHalf, m_vGuiResHalfVirt, _posAdjComponent);
    }

    public Vector3 RestoreTranslatedPosition(Vector3 _vPos, Vector3 _vGuiResHalf, Vector3 _vGuiResHalfVirt, CGuiPositionAdjComponent _posAdjComponent)
    {
        // z is copied and never changed; an axis whose side value is exactly 0, or whose adjust
        // flag is off, also keeps its value.
        Vector3 vTranslatedPosition = new Vector3();
        vTranslatedPosition.x = _vPos.x;
        vTranslatedPosition.y = _vPos.y;
        vTranslatedPosition.z = _vPos.z;

        // back conversion is done with swapped values for resHalf and resHalfVirt.
        Vector3 vSide;
        // Without a recorded design position the sign of _vPos itself picks the side. The record
        // matters because a translated position can cross zero: design x = 100 with virtual half x
        // 480 translates to 100 - 640 + 480 = -60, and only the recorded positive side restores it
        // to -60 - 480 + 640 = 100.
        if (!m_TranslatedFrom.TryGetValue(_posAdjComponent, out vSide))
        {
            vSide = _vPos;
        }

        if (_posAdjComponent.m_bAdjustHorizontally)
        {
            if (vSide.x > 0)
            {
                vTranslatedPosition.x = _vPos.x - _vGuiResHalfVirt.x;
                vTranslatedPosition.x = vTranslatedPosition.x + _vGuiResHalf.x;
            }
            else if (vSide.x < 0)
            {
                vTranslatedPosition.x = _vPos.x + _vGuiResHalfVirt.x;
                vTranslatedPosition.x = vTranslatedPosition.x - _vGuiResHalf.x;
            }
        }

        if (_posAdjComponent.m_bAdjustVertically)
        {
            if (vSide.y > 0)
            {
                vTranslatedPosition.y = _vPos.y - _vGuiResHalfVirt.y;
                vTranslatedPosition.y = vTranslatedPosition.y + _vGuiResHalf.y;
            }
            else if (vSide.y < 0)
            {
                vTranslatedPosition.y = _vPos.y + _vGuiResHalfVirt.y;
                vTranslatedPosition.y = vTranslatedPosition.y - _vGuiResHalf.y;
            }
        }

        return vTranslatedPosition;
    }

    public Vector3 GetTranslatedPosition(Vector3 _vPos, CGuiPositionAdjComponent _posAdjComponent)
    {
        return GetTranslatedPosition(_vPos, this.m_vGuiResHalf, this.m_vGuiResHalfVirt, _posAdjComponent);
    }

    public Vector3 GetTranslatedPosition(Vector3 _vPos, Vector3 _vGuiResHalf, Vector3 _vGuiResHalfVirt, CGuiPositionAdjComponent _posAdjComponent)
    {
        Vector3 vTranslatedPosition = new Vector3();
        vTranslatedPosition.x = _vPos.x;
        vTranslatedPosition.y = _vPos.y;
        vTranslatedPosition.z = _vPos.z;

        // Recorded before translating, overwriting any earlier entry, so the next restore knows
        // which edge this component was anchored to.
        m_TranslatedFrom[_posAdjComponent] = _vPos;

        if (_posAdjComponent.m_bAdjustHorizontally)
        {
            // Positive x keeps its distance from the right edge: x - 640 + virtual half x, so 600
            // becomes 440 at a virtual half width of 480. Negative x mirrors this against the left
            // edge.
            if (_vPos.x > 0)
            {
                vTranslatedPosition.x = _vPos.x - _vGuiResHalf.x;
                vTranslatedPosition.x = vTranslatedPosition.x + _vGuiResHalfVirt.x;
            }
            else if (_vPos.x < 0)
            {
                vTranslatedPosition.x = _vPos.x + _vGuiResHalf.x;
                vTranslatedPosition.x = vTranslatedPosition.x - _vGuiResHalfVirt.x;
            }
        }

        if (_posAdjComponent.m_bAdjustVertically)
        {
            // Same rule vertically, against the top and bottom edges, using the virtual half
            // height.
            if (_vPos.y > 0)
            {
                vTranslatedPosition.y = _vPos.y - _vGuiResHalf.y;
                vTranslatedPosition.y = vTranslatedPosition.y + _vGuiResHalfVirt.y;
            }
            else if (_vPos.y < 0)
            {
                vTranslatedPosition.y = _vPos.y + _vGuiResHalf.y;
                vTranslatedPosition.y = vTranslatedPosition.y - _vGuiResHalfVirt.y;
            }
        }

        return vTranslatedPosition;
    }

    public Vector3 GetVirtualResolutionHalf()
    {
        return m_vGuiResHalfVirt;
    }

    public Vector3 GetVirtualResolution()
    {
        // Full virtual size, twice the half size.
        return m_vGuiResHalfVirt * 2;
    }

    //GETTERS
    public static CGuiManager Instance
    {
        get { return m_Instance; }
    }

    public int RecalcDelayFrames
    {
        get { return m_RecalcDelayFrames; }
        set { m_RecalcDelayFrames = value; }
    }

    public CDralaviaGenericDelegate<System.Action> OnResolutionChanged
    {
        get { return this.m_OnResolutionChanged; }
        set { this.m_OnResolutionChanged = value; }
    }

    public Vector3 ScreenResolution
    {
        get { return m_vScreenResolution; }
    }

    public Vector3 BaseCorrectionFactor
    {
        get { return m_vBaseCorrectionFactor; }
    }
}
