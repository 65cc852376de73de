using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Base element of the gui tree; children are kept in an intrusive doubly linked list via
/// m_FirstChild/m_LastChild and m_Next/m_Prev, separate from the transform hierarchy.
/// </summary>
[Serializable]
public class CGuiElement : CGuiCallbackReceiver
{

    //!< get the renderer of the GuiElement
    private Renderer m_Renderer;

    private Collider m_Collider;

    // Parent/Child tree
    protected CGuiElement m_Parent = null;
    /// <summary>
    /// First and last child plus the sibling links let AppendChild and RemoveChild run without
    /// scanning for the tail.
    /// </summary>
    protected CGuiElement m_FirstChild = null;
    protected CGuiElement m_LastChild = null;
    protected CGuiElement m_Next = null;
    protected CGuiElement m_Prev = null;

    // Text for all GuiElements
    private CGuiTextComponent m_ElemTextComponent;

    // Misc Data
    protected bool m_bDirty = true;
    private CGuiScreen m_Screen;

    // If there is only one controller for updating the
    // Element than the fastest way of updating is by calling
    // the screen update function of the receiver directly
    private IScreenUpdateReceiver m_ScreenUpdateReceiver;

    /// <summary>
    /// When true, gizmo frames are drawn for every camera, not only the camera of this element's
    /// screen.
    /// </summary>
    public static bool DrawGizmosEditor = false;

    #region enum

    public enum EAlignH
    {
        Left,
        Center,
        Right
    }

    public enum EAlignV
    {
        Top = 0,
        Center = 1,
        Bottom = 2
    }
    #endregion enum

    #region Properties

    // let the size be a property, but we need a special setter
    [SerializeField]
    public Vector2 m_vSize = new Vector2(100, 100);

    /// <summary>
    /// Writing Size always raises OnResize so subclasses can react; writing m_vSize directly skips
    /// that.
    /// </summary>
    public Vector2 Size
    {
        get
        {
            return m_vSize;
        }
        set
        {
            m_vSize = value;
            OnResize();
        }
    }

    [SerializeField]
    private EAlignH m_eAlignH = EAlignH.Center;

    [SerializeField]
    private EAlignV m_eAlignV = EAlignV.Center;

    [SerializeField]
    private bool m_bRenderActive = true;

    /// <summary>
    /// Copied from the parent's RenderActive during ScreenPostUpdate, so a parent change reaches
    /// its children only after the next post update.
    /// </summary>
    private bool m_bRenderActiveInherited = true;
    public bool RenderActiveInherited
    {
        get
        {
            return m_bRenderActiveInherited;
        }
    }

    [SerializeField]
    private bool m_bEnabled = true;

    private bool m_bEnabledInherited = true;

    /// <summary>
    /// Write-only shortcut that sets the element's own render and enabled flags together; inherited
    /// state is not touched.
    /// </summary>
    public bool Activated
    {
        set
        {
            RenderActive = value;
            Enabled = value;
        }
    }

    public bool EnabledInherited
    {
        get
        {
            return m_bEnabledInherited;
        }
        protected set
        {
            m_bEnabledInherited = value;
        }
    }

    private bool m_bVisible = true;

    #endregion Properties

    #region ScreenUpdateing

    // Updaterecevier is the important instance for reducing the updatecalls made from the guisystem
    // if the update receiver is set the guisystem does not perform any more update calls on this guiitem
    // and will never do until the update receiver is null
    public IScreenUpdateReceiver ScreenUpdateReceiver
    {
        get
        {
            return m_ScreenUpdateReceiver;
        }

        set
        {
            m_ScreenUpdateReceiver = value;
        }
    }

    #endregion ScreenUpdateing

    #region screen_interface

    /// <summary>
    /// Try to get an collider component and save it for fast use in hittest
    /// </summary>
    /// <param name="_Collider">Reference Collider for this GuiElementS</param>
    protected void SetCollider(Collider _Collider)
    {
        m_Collider = _Collider;
    }

    protected Renderer GetRenderer()
    {
        return m_Renderer;
    }

    #endregion screen_interface

    #region gui_tree_interface
    #region parent_child_management

    // Removes this element from the gui tree
    public CGuiElement ClearParent()
    {
        CGuiElement OldParent = m_Parent;
        transform.parent = null;
        SetParent((CGuiElement)null);
        return OldParent;
    }

    // Adds an element to the gui tree as a child
    public void SetParent(Transform _Parent)
    {
        CGuiElement NewParent = null;
        if (_Parent != null)
        {
            NewParent = _Parent.GetComponent<CGuiElement>();
        }
        SetParent(NewParent);
    }

    // Adds an element to the gui tree as a child
    public CGuiElement SetParent(CGuiElement _Parent)
    {
        // Returns the previous parent so callers can restore or compare it; setting the same
        // parent again only reparents the transform and leaves the child list unchanged.
        CGuiElement OldParent = m_Parent;

        if (_Parent != null)
        {
            transform.parent = _Parent.transform;
            // Guard against appending twice to the same list, which would corrupt the sibling
            // links.
            if (OldParent != _Parent)
            {
                // remove it from the old list
                if (OldParent != null)
                {
                    OldParent.RemoveChild(this);
                }

                // add this element to the list of the new parent
                if (_Parent != null)
                {
                    _Parent.AppendChild(this);
                }
            }
        }
        else
        {
            if (OldParent != null)
            {
                OldParent.RemoveChild(this);
            }
            // Cleared here as well because RemoveChild only clears it when this element was found
            // in the old parent's list.
            m_Parent = null;
            transform.parent = null;
        }
        return OldParent;
    }

    // Removes the child from its list
    protected bool RemoveChild(CGuiElement _RemoveMe)
    {
        if (_RemoveMe != null)
        {
            // check if _RemoveMe is a child of this parent
            for (CGuiElement Child = m_FirstChild; Child != null; Child = Child.m_Next)
            {
                // now we own a child
                if (Child == _RemoveMe)
                {
                    CGuiElement Prev = Child.m_Prev;
                    CGuiElement Next = Child.m_Next;
                    // in front of the child is a child
                    if (Prev)
                    {
                        Prev.m_Next = Next;
                    }
                    else // we removed the first child
                    {
                        m_FirstChild = Next;
                    }
                    if (Next)
                    {
                        Next.m_Prev = Prev;
                    }
                    else
                    {
                        m_LastChild = Prev;
                    }

                    // All links are cleared so a later AppendChild starts from a detached node.
                    Child.m_Parent = null;
                    Child.m_Next = null;
                    Child.m_Prev = null;
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Appends at the tail; the caller must remove the child from any previous list first, because
    /// its old m_Next is not reset here.
    /// </summary>
    protected void AppendChild(CGuiElement _NewChild)
    {
        if (_NewChild != null)
        {
            // append new child at back
            CGuiElement Last = m_LastChild;

            // no child or child is last child
            if (Last == null)
            {
                // append first child
                _NewChild.m_Parent = this;
                m_FirstChild = _NewChild;
                m_LastChild = _NewChild;
            }
            // there is already a child
            else
            {
                // insert new child after last child
                _NewChild.m_Prev = Last;
                Last.m_Next = _NewChild;

                //this is the new parent

                _NewChild.m_Parent = this;

                // this child is now the last child
                m_LastChild = _NewChild;
            }
        }
    }

    // Get The current tree parent element
    public CGuiElement GetParent()
    {
        return m_Parent;
    }

    // Sets the given object automatically as default parent
    // this is only possible if the parent is not already set
    protected void SetDefaultParent()
    {
        // Only picks up the transform parent when no tree parent is set, so explicit SetParent
        // calls are not overridden on OnEnable or Start.
        if (!m_Parent)
        {
            Transform ParentTransform = gameObject.transform.parent;
            if (ParentTransform != null)
            {
                CGuiElement NewParent = ParentTransform.GetComponent<CGuiElement>();
                if (NewParent != null)
                {
                    SetParent(NewParent);
                }
            }
        }
    }

    // Checking Double Entries in parent = layouting false results
    protected void CheckForDoubleEntries()
    {
        // HashSet.Add returns false on a repeat, so a child linked into the list twice trips the
        // assert.
        HashSet<CGuiElement> NodeList = new HashSet<CGuiElement>();
        for (CGuiElement Child = m_FirstChild; Child != null; Child = Child.m_Next)
        {
            CDralaviaDebug.Assert(NodeList.Add(Child), "Entry already in list!: " + Child.name);
        }
    }

    void OnEnable()
    {
        SetDefaultParent();
    }

    void OnDisable()
    {
        // Disabled elements leave their parent's list so they stop receiving ScreenUpdate and
        // ScreenPostUpdate.
        CGuiElement Parent = m_Parent;
        if (Parent != null)
        {
            Parent.RemoveChild(this);
        }
        m_Parent = null;
    }

    #endregion parent_child_management
    #endregion gui_tree_interface

    #region positioning
    public virtual EAlignV AlignV
    {
        get
        {
            return m_eAlignV;
        }
        set
        {
            m_eAlignV = value;
            UpdateVertices();
        }
    }

    public EAlignH AlignH
    {
        get
        {
            return m_eAlignH;
        }
        set
        {
            m_eAlignH = value;
            UpdateVertices();
        }
    }

    /// <summary>
    /// Get/Set the state of the element
    /// </summary>
    public bool Enabled
    {
        get
        {
            // Both the own flag and the flag inherited from the parent must be true.
            return m_bEnabled && m_bEnabledInherited;
        }
        set
        {
            m_bEnabled = value;
        }
    }

    /// <summary>
    /// Get/Set the render state of the element
    /// </summary>
    public bool RenderActive
    {

        get
        {
            return m_bRenderActive && m_bRenderActiveInherited;
        }

        set
        {
            m_bRenderActive = value;
        }
    }

    public bool OwnRenderActive
    {
        get
        {
            return m_bRenderActive;
        }
    }

    public bool OwnEnabled
    {
        get
        {
            return m_bEnabled;
        }
    }
    #endregion positioning

    #region vertexcalc

    /// <summary>
    /// Calculates the anchor vector for the vertices of the element
    /// </summary>
    public Vector3 GetRelativeAnchor()
    {
        // Center alignment leaves the offset at zero; the other cases move the box so the pivot
        // sits on the chosen edge.
        float fAnchorH = 0.0f;
        float fAnchorV = 0.0f;

        switch (m_eAlignH)
        {
            case EAlignH.Left:
                // Example: Size.x = 100 with Left gives +50, so the box spans 0..100 and its left
                // edge is at the pivot.
                fAnchorH = (Size.x * 0.5f); break;
            case EAlignH.Right:
                fAnchorH = (Size.x * -0.5f); break;
        }

        switch (m_eAlignV)
        {
            case EAlignV.Top:
                // Top gives a negative offset because the vertical axis points up; Size.y = 100
                // spans -100..0 below the pivot.
                fAnchorV = (Size.y * -0.5f); break;
            case EAlignV.Bottom:
                fAnchorV = Size.y * 0.5f; break;
        }

        Vector3 AbsoluteAnchor = new Vector3(fAnchorH, fAnchorV, 0.0f);
        return AbsoluteAnchor;
    }

    public virtual void UpdateVertices()
    {

    }

    /// <summary>
    /// Will be raised if the size was changed by a direct access
    /// </summary>
    protected virtual void OnResize()
    {

    }

    #endregion vertexcalc

    /// <summary>
    /// Checks if this element is a text component element and returns it, returns null if nothing found
    /// </summary>
    private CGuiTextComponent GuiTextComponent
    {
        get
        {
            GameObject obj = this.gameObject;

            // Walks up the transform hierarchy and returns the first text component found on this
            // object or an ancestor.
            while (obj)
            {
                MonoBehaviour comp = obj.GetComponent<CGuiTextComponent>();
                if (comp)
                {
                    return comp as CGuiTextComponent;
                }
                else if (obj.transform.parent)
                {
                    obj = obj.transform.parent.gameObject;
                }
                else
                {
                    break;
                }
            }
            return null;
        }
    }

    #region input

    /// <summary>
    /// Checks if the X and Y-Coordinate of the Element or any of its children are hit
    /// </summary>
    /// <param name="_vPos"></param>
    /// <returns></returns>
    public bool HitTestSelfAndChilds(Vector3 _vPos)
    {
        Camera camera = GetCamera();
        if (camera)
        {
            // The screen position is clamped to the camera view rect before conversion to world
            // coordinates.
            Vector3 WorldPos = camera.ScreenToWorldPoint(CUnityUtils.ClampCameraViewRect(camera, _vPos));

            if (HitTestWorldCoords(WorldPos))
            {
                return true;
            }

            return HitTestChildsWorldCoords(WorldPos);
        }
        return false;
    }

    /// <summary>
    /// check childs for hit tests
    /// </summary>
    /// <param name="_vViewPortPos"></param>
    /// <returns></returns>
    public bool HitTestChildsWorldCoords(Vector3 _vViewPortPos)
    {
        // Uses the transform hierarchy, not the gui tree, and includes this element itself, so it
        // is skipped explicitly.
        CGuiElement[] guiChilds = gameObject.GetComponentsInChildren<CGuiElement>();

        foreach (CGuiElement guiChild in guiChilds)
        {
            if (guiChild && !object.ReferenceEquals(guiChild, this))
            {
                if (guiChild.HitTestWorldCoords(_vViewPortPos))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Checks if the X and Y-Coordinate of the Element are hit by the given
    /// touch
    /// </summary>
    /// <param name="_vPos">The Position of the touch</param>
    /// <returns>returns true if the element is hit </returns>
    public bool HitTest(Vector3 _vPos)
    {
        Camera camera = GetCamera();
        if (camera)
        {
            Vector3 WorldPos = camera.ScreenToWorldPoint(CUnityUtils.ClampCameraViewRect(camera, _vPos));
            return HitTestWorldCoords(WorldPos);
        }
        return false;
    }

    public virtual bool HitTestWorldCoords(Vector3 _vWorldPos)
    {
        return HitTestWorldCoords(_vWorldPos, Size);
    }

    public bool HitTestWorldCoords(Vector3 _vWorldPos, Vector2 _size)
    {
        // The test runs in local space, so the element's rotation and scale are taken into
        // account.
        _vWorldPos = transform.InverseTransformPoint(_vWorldPos);
        Vector3 Anchor = GetRelativeAnchor();

        // Example: size 100 with Left alignment gives anchor 50, so MinX = 0 and MaxX = 100; both
        // bounds are inclusive.
        float MinX = -_size.x * 0.5f + Anchor.x;
        float MaxX = _size.x * 0.5f + Anchor.x;

        float MinY = -_size.y * 0.5f + Anchor.y;
        float MaxY = _size.y * 0.5f + Anchor.y;
        if (_vWorldPos.x >= MinX && _vWorldPos.x <= MaxX && _vWorldPos.y >= MinY && _vWorldPos.y <= MaxY)
        {
            return true;
        }
        return false;
    }

    public Collider GetCollider()
    {
        // Cached after the first lookup; a null result is looked up again on every call.
        if (m_Collider)
        {
            return m_Collider;
        }

        m_Collider = gameObject.GetComponent<Collider>();

        return m_Collider;
    }

    #endregion input

    #region unity_callbacks

    /// <summary>
    /// update vertices and check if an editor changed one of our components
    /// </summary>
    public virtual void Start()
    {
        SetDefaultParent();
        OnResize();

        // set at first to init position
        if (gameObject)
        {
            CGuiPositionAdjComponent adjComp = gameObject.GetComponent<CGuiPositionAdjComponent>();
            if (adjComp && Application.isPlaying)
            {
                // Only applied while playing, so edit mode does not overwrite the stored position.
                transform.position = adjComp.Init(transform.position);
            }
        }

        if (!m_Renderer)
        {
            m_Renderer = gameObject.GetComponent<Renderer>();
        }

        UpdateUnityRendererState();
    }

    /// <summary>
    /// Decides if a gui update is called by the gui-system or by the overridden class
    /// </summary>
    public virtual void ScreenUpdate()
    {
        // Uses only the own flag; a child of a disabled parent is not reached anyway because the
        // parent skips its children.
        if (m_bEnabled)
        {
            ScreenUpdateChilds();
            // Children are updated before this element's receiver.
            if (m_ScreenUpdateReceiver != null)
            {
                m_ScreenUpdateReceiver.ScreenUpdate();
            }
        }
    }

    /// <summary>
    /// Performes an update for all tree childs of this gui element
    /// </summary>
    protected void ScreenUpdateChilds()
    {
        for (CGuiElement Child = m_FirstChild; Child != null; Child = Child.m_Next)
        {
            Child.ScreenUpdate();
        }
    }

    /// <summary>
    /// A screen postupdate is run after all the updates of all elements and serves
    /// for updateing global state maschines inside the gui tree or performing
    /// fast cleanup operations on all gui elements
    /// </summary>
    public virtual void ScreenPostUpdate(CGuiElement _Parent)
    {
        // Inherited flags must be copied before the renderer is updated and before the children
        // read this element's combined state.
        UpdateGuiStates(_Parent);

        UpdateUnityRendererState();

        // Update all childs for this screenpostupdate operation
        ScreenPostUpdateChilds();
    }

    /// <summary>
    /// Has to be called before the childes update    
    /// </summary>
    protected void UpdateGuiStates(CGuiElement _Parent)
    {
        if (_Parent)
        {
            // expressions not allowed for reference parameter or property accessors
            m_bRenderActiveInherited = _Parent.RenderActive;

            //!< set the child enabled or disabled
            m_bEnabledInherited = _Parent.Enabled;
        }
    }

    /// <summary>
    /// Performes an postupdate for all tree childs of this gui element
    /// </summary>
    protected void ScreenPostUpdateChilds()
    {
        // loop over all childs
        for (CGuiElement Child = m_FirstChild; Child != null; Child = Child.m_Next)
        {
            // run post render update
            Child.ScreenPostUpdate(this);
        }
    }

    public void UpdateUnityRendererState()
    {
        // Elements without a renderer take their visibility from the parent instead.
        if (GetRenderer())
        {
            bool bOldState = GetRenderer().enabled;
            bool bNewState = RenderActive;
            if (bOldState != bNewState)
            {
                GetRenderer().enabled = bNewState;
            }
        }
        else
        {
            UpdateParent();
        }
    }

    /// <summary>
    /// special function to verify if our parent is active and visible 
    /// </summary>
    protected void UpdateParent()
    {
        CGuiElement Parent = GetParent();
        if (Parent)
        {
            m_bVisible = Parent.IsVisible();
        }
    }

    #endregion unity_callbacks

    #region editor_gizmos

    protected virtual void OnDrawGizmosSelected()
    {
        DrawElementGizmos(Color.red);
    }

    /// <summary>
    /// Called from Unity if in editor mode: draws a mesh where the element
    /// is placed.
    /// </summary>
    protected virtual void OnDrawGizmos()
    {
        DrawElementGizmos(Color.green);
    }

    /// <summary>
    /// Draws a frame for this element in scene and game view
    /// </summary>
    /// <param name="_GizmoColor">color to draw</param>
    protected void DrawElementGizmos(Color _GizmoColor)
    {
        // Drawn only in the editor, for a nonzero size, and only for this element's screen camera
        // unless DrawGizmosEditor is set.
        if (CDralaviaAppInfo.IsInEditor() && (Size.x > 0f || Size.y > 0f) && ((Camera.current == GetCamera()) || DrawGizmosEditor))
        {

            Vector3[] points = new Vector3[4];
            Vector3 scale = Size;
            // The y extent is negated so the frame runs from the top left corner downward.
            scale.y = -scale.y;

            Vector3 offset = GetRelativeAnchor();
            // Example: size 100x100 centered gives offset (-50, 50), the top left corner.
            offset = offset - scale * 0.5f;

            points[0] = transform.TransformPoint(offset);
            points[1] = transform.TransformPoint(offset + new Vector3(scale.x, 0, 0));
            points[2] = transform.TransformPoint(offset + scale);
            points[3] = transform.TransformPoint(offset + new Vector3(0, scale.y, 0));

            // The previous gizmo color is restored so other gizmo drawing is unaffected.
            Color colorPrev = Gizmos.color;
            Gizmos.color = _GizmoColor;
            Gizmos.DrawLine(points[0], points[1]);
            Gizmos.DrawLine(points[1], points[2]);
            Gizmos.DrawLine(points[2], points[3]);
            Gizmos.DrawLine(points[3], points[0]);
            Gizmos.color = colorPrev;
            Gizmos.DrawSphere(transform.TransformPoint(0f, 0f, 0f), 3f);
        }
    }

    public void DrawDebugFrame()
    {
        DrawDebugFrame(new Vector3(0f, 0f, 0f));
    }

    public void DrawDebugFrame(Vector3 _vOffset)
    {
        Renderer RendererState = GetComponent<Renderer>();

        if (CDralaviaAppInfo.IsInEditor())
        {
            if (Size.x > 0f || Size.y > 0f)
            {
                Vector3[] points = new Vector3[4];
                Vector3 scale = Size;
                scale.y = -scale.y;

                Vector3 offset = GetRelativeAnchor();
                _vOffset += offset;
                _vOffset = _vOffset - scale * 0.5f;

                points[0] = transform.TransformPoint(_vOffset);
                points[1] = transform.TransformPoint(_vOffset + new Vector3(scale.x, 0, 0));
                points[2] = transform.TransformPoint(_vOffset + scale);
                points[3] = transform.TransformPoint(_vOffset + new Vector3(0, scale.y, 0));

                // The frame is only drawn while the renderer exists and is enabled.
                if (RendererState && RendererState.enabled)
                {
                    Gizmos.DrawLine(points[0], points[1]);
                    Gizmos.DrawLine(points[1], points[2]);
                    Gizmos.DrawLine(points[2], points[3]);
                    Gizmos.DrawLine(points[3], points[0]);
                }
            }
        }
    }

    #endregion editor_gizmos

    /// <summary>
    /// get the current camera interface of this gui element
    /// </summary>
    public Camera GetCamera()
    {
        CGuiScreen Screen = GetScreen();
        if (Screen)
        {
            Camera cam = Screen.GetComponent<Camera>();
            return cam;
        }
        return null;
    }

    /// <summary>
    /// Get the current screen object attached to this object
    /// </summary>
    public CGuiScreen GetScreen()
    {
        // only change on removing or adding new screens
        if (!m_Screen && gameObject)
        {
            m_Screen = GetScreen(gameObject);
        }
        return m_Screen;
    }

    public static CGuiScreen GetScreen(GameObject _Object)
    {
        // get the camera of this screen
        while (_Object)
        {
            CGuiScreen Screen = _Object.GetComponent<CGuiScreen>();
            if (Screen)
            {
                return Screen;
            }

            // run through the parent tree until null
            if (_Object.transform.parent)
            {
                _Object = _Object.transform.parent.gameObject;
            }
            else
            {
                break;
            }
        }
        return null;
    }

    protected bool IsVisible()
    {
        return m_bVisible && RenderActive;
    }


    // function simplifies for animtool to start manual animation 
    public void PlayAnimQueued(string _AnimName)
    {
        Animation Anim = GetComponent<Animation>();
        if (Anim)
        {
            // PlayNow starts the clip immediately and stops other clips on the same layer.
            Anim.PlayQueued(_AnimName, QueueMode.PlayNow, PlayMode.StopSameLayer);
        }
    }

    public void StopAnim(string _AnimName)
    {
        Animation Anim = GetComponent<Animation>();
        if (Anim)
        {
            // Stops every clip on the component, not only the named one.
            Anim.Stop();
        }
    }

    public void SetLayer(int _Layer)
    {
        gameObject.layer = _Layer;

        SetLayerChilds(_Layer);
    }

    protected void SetLayerChilds(int _Layer)
    {
        Transform Parent = gameObject.transform;
        int ChildCount = Parent.childCount;
        for (int i = 0; i < ChildCount; ++i)
        {
            Transform Child = Parent.GetChild(i);
            if (Child)
            {
                GameObject ChildObj = Child.gameObject;
                if (ChildObj)
                {
                    CGuiElement GuiElementChild = ChildObj.GetComponent<CGuiElement>();
                    // Recursion runs only through children that carry a CGuiElement; plain
                    // transforms and their subtrees are skipped.
                    if (GuiElementChild && !object.ReferenceEquals(GuiElementChild, this))
                    {
                        GuiElementChild.SetLayer(_Layer);
                    }
                }
            }
        }
    }

    #region resolution_callbacks

    public void OnResolutionChangedRecursive()
    {
        OnResolutionChanged();
        OnResolutionChangedChilds();
    }

    /// <summary>
    /// Will be raised if the resolution changes this is handy in gui 
    /// for dialog boxes and other non static stuff
    /// </summary>
    public virtual void OnResolutionChanged()
    {

    }

    private void OnResolutionChangedChilds()
    {
        Transform Parent = gameObject.transform;
        int ChildCount = Parent.childCount;
        for (int i = 0; i < ChildCount; ++i)
        {
            Transform Child = Parent.GetChild(i);
            if (Child != null)
            {
                GameObject ChildObj = Child.gameObject;
                if (ChildObj != null)
                {
                    CGuiElement GuiElementChild = ChildObj.GetComponent<CGuiElement>();
                    // Children without a CGuiElement end the recursion for their subtree.
                    if (GuiElementChild != null && GuiElementChild != this)
                    {
                        GuiElementChild.OnResolutionChangedRecursive();
                    }
                }
            }
        }
    }

    #endregion resolution_callbacks

    #region Text

    //!< every ui element can contain texts
    public virtual int LocaId
    {
        get
        {
            // Returns 0 when no text component is cached; the getter never looks one up.
            if (m_ElemTextComponent)
            {
                return m_ElemTextComponent.LocaId;
            }
            return 0;
        }
        set
        {
            // The text component is fetched lazily on first write; the assert fires when none is
            // on this object.
            if (!m_ElemTextComponent)
            {
                m_ElemTextComponent = GetComponent<CGuiTextComponent>();
            }
            CDralaviaDebug.Assert(m_ElemTextComponent, "No CGuiTextComponent available for LocaId!");
            m_ElemTextComponent.LocaId = value;
        }
    }

    public virtual string Text
    {
        get
        {
            // Returns an empty string when no text component is cached.
            if (m_ElemTextComponent)
            {
                return m_ElemTextComponent.Text;
            }
            return string.Empty;
        }
        set
        {
            if (!m_ElemTextComponent)
            {
                m_ElemTextComponent = GetComponent<CGuiTextComponent>();
            }
            CDralaviaDebug.Assert(m_ElemTextComponent, "No CGuiTextComponent available for Text!");
            m_ElemTextComponent.Text = value;
        }
    }

    #endregion Text
}
