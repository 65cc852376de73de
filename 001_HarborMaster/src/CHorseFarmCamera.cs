/// <summary>
/// Static state for crossfading between a grid camera and a Europe map camera. SetCameraFadeValue
/// makes the map camera current above 0.999 and the grid camera otherwise, and blocks 2D camera
/// input unless the fade is under 0.001. It fires OnCameraState once per arrival at either end,
/// because SendEvent clears m_EventNeeded and only a fade inside 0.001–0.999 sets it again. Zoom
/// notifications invoke the same callback with the last sent state. A click that starts while
/// CSelectionManager reports the pointer over a game object blocks scrolling until
/// UpdateScrollAllow sees the release. Reset restores start values but keeps the registered
/// callback.
/// </summary>
public class CHorseFarmCamera
{
    public enum EState
    {
        ISOMAP,
        EUROMAP
    }

    public static UnityEngine.Camera CurrentCam;
    public static UnityEngine.Camera EuropeMapCam;
    public static UnityEngine.Camera GridCam;

    public static float FadeValue;

    static EState m_State = EState.ISOMAP;

    private static bool m_EventNeeded = true;
    static bool m_ZoomedIn = false;

    public static bool ZoomedIn { get { return m_ZoomedIn; } }

    static CDralaviaGenericDelegate< System.Action< EState, bool > > m_OnCameraState = null;
    public static CDralaviaGenericDelegate< System.Action< EState, bool > > OnCameraState
    {
        set
        {
            m_OnCameraState = value;
        }
        get
        {
            return m_OnCameraState;
        }
    }

    internal static void NotifyZoomedIn()
    {
        m_ZoomedIn = true;
        if( null != m_OnCameraState && m_OnCameraState.Valid )
        {
            m_OnCameraState.Invoke( m_State, m_ZoomedIn );
        }
    }

    internal static void NotifyZoomedOut()
    {
        m_ZoomedIn = false;
        if( null != m_OnCameraState && m_OnCameraState.Valid )
        {
            m_OnCameraState.Invoke( m_State, m_ZoomedIn );
        }
    }

    public static void SetCameraFadeValue(float _Fade)
    {
        CameraCombinerHandler.SetFadeValue(_Fade);
        FadeValue = _Fade;

        if(_Fade >= 0.001f && _Fade <= 0.999f)
        {
            m_EventNeeded = true;
        }

        if(_Fade > 0.999f)
        {
            CurrentCam = EuropeMapCam;

            if(m_EventNeeded)
            {
                SendEvent(EState.EUROMAP);
            }
        }
        else
        {
            CurrentCam = GridCam;
        }

        // not event .. set Input Block !!!
        if(_Fade < 0.001f)
        {
            CCamera2DSmooth.Instance.SetInputBlocked(0, false);

            if(m_EventNeeded)
            {
                SendEvent(EState.ISOMAP);
            }
        }
        else
        {
            CCamera2DSmooth.Instance.SetInputBlocked(0, true);
        }

        CCamera.MainCamera = CurrentCam;
    }

    private static void SendEvent(EState _State)
    {
        if( null != m_OnCameraState && m_OnCameraState.Valid )
        {
            m_OnCameraState.Invoke( _State, m_ZoomedIn );
        }

        m_EventNeeded = false;
        m_State = _State;

        CDralaviaDebug.Log("CHorseFarmCameraEvent: "+_State);
    }

    public static bool IsEuropeMapFullyVisible()
    {
        if (FadeValue > 0.999f)
        {
            return true;
        }
        return false;
    }

    public static bool IsIsoMapFullyVisible()
    {
        if (FadeValue < 0.001f)
        {
            return true;
        }
        return false;
    }

    static bool s_ScrollPrevented = false;

    public static bool IsScrollAllowed()
    {
        if( ! s_ScrollPrevented )
        {
            if ( CInputManager.Instance.InputClickDown )
            {
                s_ScrollPrevented = CSelectionManager.IsPointerOverGameObject();
            }
        }
        return ! s_ScrollPrevented;
    }

    public static void UpdateScrollAllow()
    {
        if ( s_ScrollPrevented )
        {
            if ( CInputManager.Instance.InputClickUp )
            {
                s_ScrollPrevented = false;
            }
        }
    }

    public static void ClearScrollPrevented()
    {
        s_ScrollPrevented = false;
    }

    //
    //	Reset for Re StartUp
    //

    public static void Reset()
    {
        s_ScrollPrevented = false;
        m_State = EState.ISOMAP;
        CurrentCam = null;
        EuropeMapCam = null;
        GridCam = null;
        FadeValue = 0;
        m_EventNeeded = true;
        m_ZoomedIn = false;
    }

}
