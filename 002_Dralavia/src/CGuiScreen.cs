/*
 * Drives one GUI camera and the GUI elements directly under it. On Start it attaches itself to the
 * first CLogicGui of its scene that holds no screen of that scene yet, or to CScreenManager when
 * there is no logic manager or the scene is "#NONE#"; it then locks a layout layer, limits the
 * camera to that layer and moves its direct child elements onto it. Per-frame update, post-update,
 * enable, render and resolution-change calls are forwarded to those children. While playing under
 * a logic manager without ShowImmediate, the camera stays disabled from Awake until the first
 * ScreenPostUpdate, and OnEnd drops the camera registration and frees the layer.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class CGuiScreen : CGuiCallbackReceiver
{
    [SerializeField]    //needs to be serialized for state saving!
    private string m_SceneName;

    [SerializeField]
    private int m_iLocaIdRangeBegin = 0;
    [SerializeField]
    private int m_iLocaIdRangeEnd = 1000;
    [SerializeField]
    private bool m_bShowImmediate = false;
    [SerializeField]
    private bool m_bDoCamAdjustment = false;

    /// <summary>
    /// NO_OVERRIDE and DONT_SCALE_GUI_ELEMENT both take the manager's scaling factor in
    /// GetGuiScalingFactor; only SCALE_GUI_ELEMENTS forces 1.
    /// </summary>
    public enum EGuiScalingOverrideMode
    { 
        NO_OVERRIDE = -1, 
        SCALE_GUI_ELEMENTS = 0, 
        DONT_SCALE_GUI_ELEMENT = 1 
    }
    
    [SerializeField]
    public EGuiScalingOverrideMode overrideGuiScalingMode = CGuiScreen.EGuiScalingOverrideMode.NO_OVERRIDE;

    /// <summary>
    /// Layout layer locked in Start; it stays 0 until then, and OnEnd frees it only when it is not
    /// 0.
    /// </summary>
    int                 m_Layer;
    /// <summary>
    /// Mask form of m_Layer, applied to the camera's culling mask.
    /// </summary>
    int                 m_LayerMask;
    bool                m_bIsRegistered = false;
    bool                m_bKeepLayerLocked = false;
    /// <summary>
    /// Cleared by the first ScreenPostUpdate, which reveals a camera hidden in Awake.
    /// </summary>
    bool                m_bFirstUpdate = true;

    Camera              m_GuiCamera;
    
    /// <summary>
    /// Direct children carrying a CGuiElement, created in Start; Enabled and RenderActive iterate
    /// it unguarded, so they require Start to have run.
    /// </summary>
    List<CGuiElement>   m_GuiNulls;
    CLogicGui           m_ParentLogic = null;

    private void OnLevelWasLoaded(int aLevel)
    {
    }
    
    private void Awake()
    {
        this.m_GuiCamera = gameObject.GetComponent<Camera>();

        // Besides disabling the camera, bit 256 is added to its culling mask;
        // SetCullingMaskForCamera keeps that bit, and the first ScreenPostUpdate removes it again
        // while enabling the camera.
        if (m_GuiCamera && (CLogicManager.Instance != null) && Application.isPlaying == true && !m_bShowImmediate)
        {
            m_GuiCamera.enabled = false;
            //we have to enable after some frames -  you can see the flickering menu on start otherwise - not nice. 
            m_GuiCamera.cullingMask |= 256;
        }

        // Registered with the camera combiner in builds, and in the editor only when a logic
        // manager exists.
        if ( !CDralaviaAppInfo.IsInEditor() 
             || CLogicManager.Instance != null )
        {
            CameraCombinerHandler.RegisterCamera(m_GuiCamera);
        }
    }

    //this calculates the values on which all sizes are calculated
    //and where all elements depend on...
    public Vector2 GetGuiScalingFactor()
    {
        // Returns (1, 1) only for SCALE_GUI_ELEMENTS; every other mode reads the manager, so
        // CGuiManager.Instance must exist.
        if (this.overrideGuiScalingMode == EGuiScalingOverrideMode.SCALE_GUI_ELEMENTS)
            return new Vector2(1, 1);

        return CGuiManager.Instance.TargetGuiScalingFactor;
    }

    public Vector3 GetCorrectionFactor()
    {
        Vector3 correction = CGuiManager.Instance.BaseCorrectionFactor;
        Vector2 guiScaleFactors = this.GetGuiScalingFactor();

        // Both axes use the x scaling factor; e.g. base (0.75, 1) with factors (1.5, 1.5) gives
        // (1.125, 1.5).
        correction.x *= guiScaleFactors.x;
        correction.y *= guiScaleFactors.x;

        return correction;
    }

    private void RecalculateOrthoSize()
    {
        // With camera adjustment the orthographic size is 640 / aspect, e.g. 360 at 16:9 and 400
        // at 16:10, which keeps the half width at 640 units; within 0.01 of 4:3 the size is left
        // as it is.
        if ( this.DoCamAdjustment )
        {
            float aspect;
            Vector3 screenRes = CGuiManager.Instance.ScreenResolution;
            aspect = screenRes.x / CGuiManager.Instance.ScreenResolution.y;
            if (Mathf.Abs(aspect - 1.3333f) > 0.01f)
            {
                m_GuiCamera.orthographicSize = 640 / aspect;
            }
        }
        else
        {
            // Otherwise the half height is 360 times the vertical scaling factor; with factor 1.5
            // on a screen 1080 pixels high that is 540, one unit per pixel.
            m_GuiCamera.orthographicSize = 360 * GetGuiScalingFactor().y;
        }
    }

    private void Start()
    {   // called once per GuiScreen, after Awake()
        // Falls back to the currently loaded level when no scene name was set.
        if (m_SceneName == null)
        {
            m_SceneName = Application.loadedLevelName;
        }

        if (!m_bIsRegistered)
        {
            CLogicManager pLogicManager = CLogicManager.Instance;
            CLogicGui parentLogic = null;

            // The first matching logic that holds no screen with this scene name wins, so several
            // logics for one scene each get one screen; if all already have one,
            // GetLogicBySceneName picks the logic.
            if ( null != pLogicManager && "#NONE#" != m_SceneName )
            {
                List<CLogicGui> _logics = pLogicManager.GetLogics<CLogicGui>();
                foreach (CLogicGui _logic in _logics)
                {
                    if (_logic.Scene == m_SceneName)
                    {
                        bool bAlreadyhasScreen = false;
                        foreach (CGuiScreen screen in _logic.GuiScreens)
                        {
                            if (screen.m_SceneName == this.m_SceneName)
                            {
                                bAlreadyhasScreen = true;
                            }
                        }
                        if (!bAlreadyhasScreen)
                        {
                            parentLogic = _logic;
                            break;
                        }
                    } 
                }
                if (null == parentLogic)
                {
                    parentLogic = pLogicManager.GetLogicBySceneName<CLogicGui>(m_SceneName);
                }

                if (parentLogic != null)
                {
                    parentLogic.AddScreen(this);
                    this.GuiCallbackReceiver = parentLogic;
                    this.m_ParentLogic = parentLogic;
                    parentLogic.m_bScreenInit = true;
                }
                else
                {
                    // The error is skipped only in the editor while not playing.
                    if (false == CDralaviaAppInfo.IsInEditor() || Application.isPlaying == true)
                    {
                        CDralaviaDebug.LogError("Scene " + m_SceneName + " not found.");
                    }
                }
            }
            else
            {
                // Without a logic manager, or for the "#NONE#" scene, the screen goes to
                // CScreenManager if one exists.
                if ( null != CScreenManager.Instance )
                {
                    CScreenManager.Instance.AddScreen(this);
                }
            }
        }
        // The layer is locked whether or not registration succeeded; only OnEnd frees it.
        m_Layer = CGlobalsBase.GetAndLockLayoutLayer();
        m_LayerMask = CGlobalsBase.ConvertLayerToMask(m_Layer);
        this.SetCullingMaskForCamera(m_LayerMask);

        if (m_ParentLogic != null)
        {
            m_ParentLogic.SetDepthForScreen(this);
        }
        m_GuiCamera = gameObject.GetComponent<Camera>();
        m_GuiNulls = new List<CGuiElement>();

        {
            Transform transform = gameObject.transform;

            // Only direct children are collected; grandchildren are not in the list.
            for (int child = 0; child < transform.childCount; ++child)
            {
                GameObject w = transform.GetChild(child).gameObject;

                CGuiElement widget = w.GetComponent<CGuiElement>();
                if (widget && !object.ReferenceEquals(widget, this))
                {
                    m_GuiNulls.Add(widget);
                }
            }
            // Runs after the list is filled, since it applies the layer only to listed elements.
            SetLayerForObjects(m_Layer);
            if (null != CDevManager.Instance)
            {
                CDevManager.Instance.UpdateFPSTextLayer();
            }
        }
    }

    public void OnEnd()
    {
        CameraCombinerHandler.DeregisterCamera(m_GuiCamera);

        // A layer of 0 is never freed, and KeepLayerLocked keeps the layer reserved after the
        // screen ends.
        if (m_Layer != 0 && !m_bKeepLayerLocked)
        {
            CGlobalsBase.FreeLockedLayoutLayer(m_Layer);
            if (null != CDevManager.Instance)
            {
                CDevManager.Instance.UpdateFPSTextLayer();
            }
        }
    }

    public void OnDisable()
    {
    }

    /// <summary>
    /// The parameter receives a layer mask. Everything in the old mask except bit 256 is replaced,
    /// so the bit set in Awake survives; clearing only depth leaves the colour drawn by earlier
    /// cameras visible.
    /// </summary>
    private void SetCullingMaskForCamera(int _Layer)
    {
        Camera cam = this.GuiCamera;

        if (cam)
        {
            cam.clearFlags = CameraClearFlags.Depth;

            cam.cullingMask = (cam.cullingMask & 256) | _Layer;
        }
    }

    private void SetLayerForObjects(int _Layer)
    {
        foreach (CGuiElement gui in m_GuiNulls)
        {
            if (gui != null)
            {
                gui.SetLayer(_Layer);   
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
        // Outlines a 1024 x 768 area centred on the origin at z = 1, only while the view is drawn
        // through this screen's camera.
        if (CDralaviaAppInfo.IsInEditor() && Camera.current == this.GuiCamera)
        {
            Gizmos.color = Color.cyan;
            Vector3[] positions = new Vector3[4];

            positions[0] = new Vector3(-512.0f, +384.0f, 1.0f);
            positions[1] = new Vector3(+512.0f, +384.0f, 1.0f);
            positions[2] = new Vector3(+512.0f, -384.0f, 1.0f);
            positions[3] = new Vector3(-512.0f, -384.0f, 1.0f);

            Gizmos.DrawLine(positions[0], positions[1]);
            Gizmos.DrawLine(positions[1], positions[2]);
            Gizmos.DrawLine(positions[2], positions[3]);
            Gizmos.DrawLine(positions[3], positions[0]);
        }
    }


    public void ScreenUpdate()
    {
        if (this.m_GuiNulls != null)
        {
            foreach (CGuiElement gni in this.m_GuiNulls)
            {
                if (gni)
                {
                    gni.ScreenUpdate();
                }
            }
        }
    }

    public void ScreenPostUpdate()
    {
        if (this.m_GuiNulls != null)
        {
            foreach (CGuiElement gni in this.m_GuiNulls)
            {
                if (gni)
                {
                    gni.ScreenPostUpdate(null);
                }
            }
        }

        // Runs once, after the children's first post-update, so the camera shows only once they
        // have been updated.
        if (this.m_bFirstUpdate)
        {
            if (m_GuiCamera)
            {
                this.m_GuiCamera.enabled = true;
                this.m_GuiCamera.cullingMask &= ~256;
            }
            m_bFirstUpdate = false;
        }
    }

    internal void OnResolutionChanged()
    {
        // The camera size is updated before the elements are told.
        this.RecalculateOrthoSize();

        // Inform all gui elements
        if (this.m_GuiNulls != null)
        {
            foreach (CGuiElement element in this.m_GuiNulls)
            {
                if (element != null)
                {
                    element.OnResolutionChangedRecursive();
                }
            }
        }
    }

    public void Enabled(bool _bEnable)
    {
        foreach (CGuiElement _gui in m_GuiNulls)
        {
            if (_gui)
            {
                _gui.Enabled = _bEnable;
            }
        } 
    }

    public void RenderActive(bool _bEnable)
    {
        foreach (CGuiElement _gui in m_GuiNulls)
        {
            if (_gui)
            {
                _gui.RenderActive = _bEnable;
            }
        }
    }

    public Vector2 InputPositionToCustomViewPortPosition(Vector3 _inputPosition)
    {
        return CUnityUtils.InputPositionToCustomViewPortPosition(_inputPosition, m_GuiCamera);
    }

    public Vector2 WorldspacePositionToCustomViewPortPosition(Vector3 _worldspacePosition)
    {
        return CUnityUtils.WorldspacePositionToCustomViewPortPosition(_worldspacePosition, m_GuiCamera);
    }

    // SETTERS
    public bool KeepLayerLocked
    {
        get { return m_bKeepLayerLocked; }
        set { m_bKeepLayerLocked = value; }
    }

    public bool DoCamAdjustment
    {
        get { return m_bDoCamAdjustment; }
        set { m_bDoCamAdjustment = value; }
    }

    // GETTERS
    public int Layer
    {
        get { return m_Layer; }
    }

    public int LayerMask
    {
        get { return this.m_LayerMask; }
    }

    public string SceneName
    {
        get { return m_SceneName; }
        set { m_SceneName = value; }
    }

    /// <summary>
    /// Re-fetches the Camera whenever the cached reference is missing or destroyed.
    /// </summary>
    public Camera GuiCamera
    {
        get
        {
            if (m_GuiCamera)
            {
                return m_GuiCamera;
            }
            else
            {
                m_GuiCamera = this.GetComponent<Camera>();
                return m_GuiCamera;
            }
        }
    }

    public bool ShowImmediate
    {
        get { return m_bShowImmediate; }
        set { m_bShowImmediate = value; }
    }

    public int LocaIdRangeBegin
    {
        get { return m_iLocaIdRangeBegin; }
        set { m_iLocaIdRangeBegin = value; }
    }

    public int LocaIdRangeEnd
    {
        get { return m_iLocaIdRangeEnd; }
        set { m_iLocaIdRangeEnd = value; }
    }

    /// <summary>
    /// Alias of LocaIdRangeBegin; both read and write the same field.
    /// </summary>
    public int LocaIdRangeBeginInt
    {
        get { return m_iLocaIdRangeBegin; }
        set { m_iLocaIdRangeBegin = value; }
    }

    /// <summary>
    /// Alias of LocaIdRangeEnd; both read and write the same field.
    /// </summary>
    public int LocaIdRangeEndInt
    {
        get { return m_iLocaIdRangeEnd; }
        set { m_iLocaIdRangeEnd = value; }
    }
}
