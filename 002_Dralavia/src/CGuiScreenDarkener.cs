/*
 * Lets only one CGuiScreenDarkener darken the screen at a time. Every enabled darkener sits in a
 * static shared list; in LateUpdate each one sorts that list and draws its mesh with
 * Graphics.DrawMesh only if it comes first, while its own Renderer stays disabled from Awake on.
 * The order puts rendering and enabled darkeners first, then the higher GUI camera depth, then the
 * smaller z distance to that camera. Disabling a darkener removes it and refreshes the GUI state
 * of the new first darkener at once.
 */
using UnityEngine;
using System.Collections.Generic;


public class CGuiScreenDarkener : CGuiImage
{
    #region PropertiesAndAccessors
    
    private bool    m_bDarkenerEnabled = false;
    /// <summary>
    /// Copy of RenderActive, refreshed in Start, AddDarkener and each LateUpdate; the sort compares
    /// these stored copies, not the live values.
    /// </summary>
    private bool    m_bRendererEnabled = false;

    public bool DarkenerEnabled
    {
        get { return m_bDarkenerEnabled; }
    }

    public bool RendererEnabled
    {
        get { return m_bRendererEnabled; }
    }

    public List<CGuiScreenDarkener> Darkeners
    {
        get { return CGuiScreenDarkener.s_Darkeners; }
    }
    
    /// <summary>
    /// Shared by all instances; entries are added in OnEnable and removed in OnDisable.
    /// </summary>
    private static List<CGuiScreenDarkener> s_Darkeners = new List<CGuiScreenDarkener>(8);

    private Mesh     m_Mesh;
    private Material m_Material;
    #endregion PropertiesAndAccessors

    #region UnityMessages

    public void Awake()
    {
        MeshFilter filter = this.GetComponent<MeshFilter>();
        // MeshFilter.mesh gives this object its own mesh instance, which _PostUpdate draws.
        m_Mesh = filter.mesh;

        Renderer renderer = this.GetComponent<Renderer>();
        m_Material = renderer.sharedMaterial;              // get the material
        // Unity no longer draws this renderer itself; the darkener appears only through
        // _PostUpdate.
        renderer.enabled = false;
    }

    public override void Start()
    {
        this.SetDefaultParent();
        //The scaling Issue is only relevant for screendarkeners at the moment.
        this.OnResize();

        if (this.gameObject != null)
        {
            CGuiPositionAdjComponent posAdj = (CGuiPositionAdjComponent)this.gameObject.GetComponent<CGuiPositionAdjComponent>();
            if (posAdj != null)
            {
                // The component's Init result replaces the position only in play mode.
                if (Application.isPlaying)
                    transform.position = posAdj.Init(transform.position);
            }
        }

        m_bRendererEnabled = RenderActive;
    }

    public override void ScreenUpdate()
    {
        base.ScreenUpdate();
    }

    //HELPERS

    private void AddDarkener()
    {
        m_bRendererEnabled = RenderActive;
        // The guard keeps an instance from being listed twice when OnEnable runs again.
        if (!s_Darkeners.Contains(this))
        {
            s_Darkeners.Add(this);
        }
    }

    private void RemoveDarkener()
    {
        if (s_Darkeners.Count > 0)
        {
            s_Darkeners.Remove(this);
        }
    }

    private void SortDarkeners()
    {
        s_Darkeners.Sort(SortDarkeners);
    }

    private static int SortDarkeners(CGuiScreenDarkener _l, CGuiScreenDarkener _r)
    {
        // Sort Darkeners by screen, depth, and z position here.
        if (_l != null && _r == null)
        {
            return 1;
        }
        if (_l == null && _r != null)
        {
            return 1;
        }
        if (_l == null && _r == null)
        {
            return 0;
        }

        // A negative result puts _l first, so s_Darkeners[0] ends up being the darkener that
        // draws.
        if (_l.m_bRendererEnabled && !_r.m_bRendererEnabled)
        {
            return -1;
        }
        if (!_l.m_bRendererEnabled && _r.m_bRendererEnabled)
        {
            return 1;
        }

        if (_l.m_bDarkenerEnabled && !_r.m_bDarkenerEnabled)
        {
            return -1;
        }
        if (!_l.m_bDarkenerEnabled && _r.m_bDarkenerEnabled)
        {
            return 1;
        }

        CGuiScreen _l_screen = _l.GetScreen();
        CGuiScreen _r_screen = _r.GetScreen();

        // The darkener on the GUI camera with the higher depth wins.
        if(_l_screen.GuiCamera.depth > _r_screen.GuiCamera.depth)
        {
            return -1;
        }
        if (_l_screen.GuiCamera.depth < _r_screen.GuiCamera.depth)
        {
            return 1;
        }

        // Ties go to the smaller z offset from its camera; e.g. offsets 5 and 10 put the 5 first.
        float l_depth = _l.transform.position.z - _l_screen.GuiCamera.transform.position.z;
        float r_depth = _r.transform.position.z - _r_screen.GuiCamera.transform.position.z;

        if (l_depth < r_depth)
        {
            return -1;
        }
        if (l_depth > r_depth)
        {
            return 1;
        }

        return 0;
    }

    public override void ScreenPostUpdate(CGuiElement _Parent)
    {
        UpdateGuiStates(_Parent);
        this.ScreenPostUpdateChilds();
    }

    public void OnEnable()
    {
        this.m_bDarkenerEnabled = true;
        this.AddDarkener();
    }

    public void OnDisable()
    {
        //Method is important to avoid problems with the Darkeners, when
        //a loading gui is shown for example: In the non-fixed case is gets darkener,
        //that was hidden before and shows it... this here fixed the Bug
        this.m_bDarkenerEnabled = false;
        this.RemoveDarkener();

        if (s_Darkeners.Count > 0)
        {
            // There are still darkeners left... 
            SortDarkeners();
            // The new first darkener updates its GUI state right away instead of waiting for the
            // next frame.
            CGuiScreenDarkener _top_darkener = s_Darkeners[0];
            _top_darkener.ScreenPostUpdate(_top_darkener.GetParent());
        }
    }

    private void LateUpdate()
    {
        this._PostUpdate();
    }

    private void _PostUpdate()
    {
        bool bRender = false;
    
        m_bRendererEnabled = RenderActive;
    
        // Each darkener sorts the shared list itself, so the list is sorted once per active
        // darkener each frame.
        SortDarkeners();
        if (s_Darkeners.Count > 0)
        {
            CGuiScreenDarkener _top_darkener = s_Darkeners[0];
            if (_top_darkener == this)
            {
                bRender = true;
            }
            else
            {
                bRender = false;
            }
        }
    
        // Draws only when this is the first darkener, both flags are set, the component and object
        // are active and a mesh exists.
        if (bRender && m_bRendererEnabled && m_bDarkenerEnabled && enabled && gameObject.activeInHierarchy && m_Mesh != null)
        {
            // Skipped when the x scale is at most 0.01, so a darkener scaled down to nearly
            // nothing is not drawn.
            if (this.transform.lossyScale.x > 0.01f)
            {
                Vector3 position = this.transform.position;

                Quaternion rotation = this.transform.rotation;
                // Scale is forced to 1: only position and rotation come from the transform.
                Matrix4x4  mat = Matrix4x4.TRS(position, rotation, Vector3.one);

                // No camera is given, so the mesh is drawn for every camera whose culling mask
                // includes this object's layer.
                Graphics.DrawMesh( m_Mesh, mat, m_Material, this.gameObject.layer, null);
            }
        }
    }
    #endregion UnityMessages
}
