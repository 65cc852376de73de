/*
 * Lays out a list of GUI elements as a paged grid, either horizontal or vertical, and lets the
 * user reorder them by drag and drop, change pages with arrow buttons and scroll by touch swipe.
 * Each frame ScreenUpdate runs DragUpdate and then either keeps the page index in range or runs
 * SwipeUpdate. These steps change shared state (m_CurrentPage, m_CurrentSwipeDistance,
 * m_AnimationOffset and the element order) and call SetDirty. ScreenPostUpdate then rebuilds
 * positions through RefreshList and page indicators through showPage, but only while the list is
 * dirty and rendered. A page animation keeps the list dirty every frame until RefreshList finishes
 * it, so the elements slide over several frames.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The order of m_Elements is the layout order: list index divided by NumElementsPerPage gives an
/// element's page, and the index within the page gives its grid slot.
/// </summary>
public class CFixedDragAndDropList<T> : CGuiElement where T : CGuiElement
{
    //=================================================
    //Public Fields
    //=================================================
    #region Public

    public CDralaviaLinkedList<T> Elements
    {
        // Returns the same list the layout iterates, not a copy. Changes made through it are not
        // followed by SetDirty unless the caller also calls it.
        get { return m_Elements; }
    }

    /// <summary>
    /// How much padding is there between pages
    /// </summary>
    public float PagePadding
    {
        get { return m_PagePadding; }
        set
        {
            m_PagePadding = value;
            SetDirty();
        }
    }

    /// <summary>
    /// During drag&drop, how long must we hold over a page arrow to page forwards/back
    /// </summary>
    public float DragPageButtonTime
    {
        // Compared in DragUpdate against time summed from Time.deltaTime while a dragged element
        // hovers an arrow, so the unit is seconds.
        get { return m_DragPageButtonTime; }
        set
        {
            m_DragPageButtonTime = value;
            SetDirty();
        }
    }

    /// <summary>
    /// How many elements are placed horizontally
    /// </summary>
    public int NumElementsHorizontal
    {
        get { return m_iNumElementsHorizontal; }
        set
        {
            m_iNumElementsHorizontal = value;
            SetDirty();
        }
    }

    /// <summary>
    /// An extra horizontal filler to add between elements
    /// </summary>
    public float HorizontalFillPadding
    {
        get
        {
            return m_fHorizontalFillPadding;
        }
        // Unlike the padding setters above, this does not mark the list dirty, so the new value
        // shows at the next rebuild that something else triggers.
        set
        {
            m_fHorizontalFillPadding = value;
        }
    }

    /// <summary>
    /// Is there more than one page showing
    /// </summary>
    public bool IsMultiPage
    {
        get
        {
            // True only when the count is strictly greater than one page. For example, with 6 per
            // page, 6 elements give false and 7 give true.
            return Elements.Count > NumElementsPerPage;
        }
    }

    /// <summary>
    /// flag, we display the listcontent vertically or horizontally
    /// </summary>
    public bool IsVertical
    {
        get { return m_bIsVertical; }
        set { m_bIsVertical = value; }
    }

    /// <summary>
    /// The number of displayed rows in vertical mode
    /// </summary>
    public int NumVerticalElementsShown
    {
        get { return m_iNumVerticalElementsShown; }
        set
        {
            // A value is kept only if it is positive and at least one page. A rejected value falls
            // back to NumElementsPerPage when nothing was set yet (0), and otherwise leaves the
            // old value. With 4 per page, setting 3 from 0 gives 4, and setting 3 from 6 keeps 6.
            if (value > 0 && value >= NumElementsPerPage)
            {
                m_iNumVerticalElementsShown = value;
            }
            else if (m_iNumVerticalElementsShown == 0)
            {
                m_iNumVerticalElementsShown = NumElementsPerPage;
            }
        }
    }

    /// <summary>
    /// Add a listener for when an element starts to be dragged
    /// </summary>
    /// <param name="_Listener">The function to call</param>
    public void AddElementStartDragging(Action<T> _Listener)
    {
        // Removing first means a listener added twice is still subscribed once. Removing a
        // delegate that is not subscribed has no effect.
        ElementStartDragging -= _Listener;
        ElementStartDragging += _Listener;
    }

    /// <summary>
    /// Remove a listener to the object StartDrag event
    /// </summary>
    /// <param name="_Listener">The function to call</param>
    public void RemoveElementStartDragging(Action<T> _Listener)
    {
        ElementStartDragging -= _Listener;
    }

    /// <summary>
    /// Add a listener for when an element stops to be dragged
    /// </summary>
    /// <param name="_Listener">The function to call</param>
    public void AddElementStopDragging(Action<T, T> _Listener)
    {
        // Listeners receive the dragged element and the drop target. The target is null when the
        // drop landed on no element of the current page.
        ElementStopDragging -= _Listener;
        ElementStopDragging += _Listener;
    }

    /// <summary>
    /// Remove a listener to the object StopDrag event
    /// </summary>
    /// <param name="_Listener">The function to call</param>
    public void RemoveElementStopDragging(Action<T, T> _Listener)
    {
        ElementStopDragging -= _Listener;
    }
    #endregion
    //=================================================
    //Serialized Fields
    //=================================================
    #region Serialized

    [SerializeField]
    private GameObject m_ArrowLeftGameObject;

    [SerializeField]
    private GameObject m_ArrowRightGameObject;

    [SerializeField]
    private CGuiButton m_ButtonArrowLeft;

    [SerializeField]
    private CGuiButton m_ButtonArrowRight;

    [SerializeField]
    private CGuiElement m_CurPageRoot;

    /// <summary>
    /// Spacing between page indicators. showPage uses it to spread the indicator objects along the
    /// list axis.
    /// </summary>
    [SerializeField]
    private float m_CurPageOffset;

    [SerializeField]
    private GameObject m_CurPagePrefab;

    /// <summary>
    /// Used as a divisor in page arithmetic throughout, such as (Count - 1) / m_NumElementsPerPage
    /// and count / NumElementsPerPage.
    /// </summary>
    [SerializeField]
    private int m_NumElementsPerPage;

    [SerializeField]
    private bool m_bDragDropEnabled = true;

    [SerializeField]
    private float m_PageAnimationDuration = 1.0f;

    [SerializeField]
    private float m_DragPageButtonTime = 1.0f;

    /// <summary>
    /// AppendElement uses this as each new child's local z, and also adds it to this object's world
    /// z.
    /// </summary>
    [SerializeField]
    private float m_ChildElementZOffset = -25;

    /// <summary>
    /// Added to the drag offset at drag start, which lifts the element in z while it follows the
    /// pointer. It is subtracted from the local z again on drop.
    /// </summary>
    [SerializeField]
    private float m_DraggingElementZOffset;

    [SerializeField]
    private float m_PaddingVertical;

    [SerializeField]
    private float m_PaddingHorizontal;

    [SerializeField]
    private float m_PagePadding;

    /// <summary>
    /// How many elements horizontally
    /// </summary>
    [SerializeField]
    private int m_iNumElementsHorizontal;

    /// <summary>
    /// An extra horizontal filler to add between elements horizontally
    /// </summary>
    [SerializeField]
    private float m_fHorizontalFillPadding;

    /// <summary>
    /// Selects the layout axis. In vertical mode rows stack downwards, and swipe distances and page
    /// steps use y instead of x.
    /// </summary>
    [SerializeField]
    public bool m_bIsVertical = false;

    /// <summary>
    /// Number of rows visible in vertical mode. It sets the vertical scroll range in
    /// GetTotalSwipeDistance and the right-arrow limit in UpdateArrowButtonVisibility.
    /// </summary>
    [SerializeField]
    private int m_iNumVerticalElementsShown;

    [SerializeField]
    private CGuiElement.EAlignH m_ElementHorizontalAlignment = CGuiElement.EAlignH.Center;

    [SerializeField]
    private CGuiElement.EAlignV m_ElementVerticalAlignment = CGuiElement.EAlignV.Center;

    [SerializeField]
    private bool m_SwipeEnabled = true;

    /// <summary>
    /// When this and swipe are both on, HitTestWorldCoords tests against m_vSwipeSize instead of
    /// the element's own Size.
    /// </summary>
    [SerializeField]
    private bool m_SwipeSizeEnabled;

    [SerializeField]
    public Vector2 m_vSwipeSize = new Vector2(100.0f, 100.0f);

    /// <summary>
    /// Overwritten by the release velocity when a swipe ends, and set to 0 when coasting stops. It
    /// is not a fixed speed setting during swipes.
    /// </summary>
    [SerializeField]
    private float m_SwipeSpeed = 1.0f;

    [SerializeField]
    private float m_SwipeDistance = 200.0f;

    #endregion
    //=================================================
    //Private and Internal Fields
    //=================================================
    #region Private

    public enum eSwipeState
    {
        /// <summary>
        /// NotSwiping waits for a touch inside the list. Swiping moves the list with the finger.
        /// PostSwipe keeps moving the list with a decaying speed after release.
        /// </summary>
        NotSwiping,
        Swiping,
        PostSwipe,
    }

    /// <summary>
    /// Time summed while a dragged element hovers an arrow button. It is shared by both arrows and
    /// cleared when a page changes or the drag ends.
    /// </summary>
    float m_DragPageButtonElapsedTime;
    /// <summary>
    /// The first frame over an arrow only sets its flag, so the time starts to add up from the next
    /// frame on.
    /// </summary>
    bool m_bHitLeftButton;
    bool m_bHitRightButton;

    /// <summary>
    /// In swipe mode this is the part of a page step not yet applied to m_CurrentSwipeDistance. In
    /// page mode it is the starting displacement that slides to zero.
    /// </summary>
    private Vector2 m_AnimationOffset;
    /// <summary>
    /// A negative value means no animation is running. Zero or more is the number of seconds the
    /// current animation has run.
    /// </summary>
    private float m_AnimationTime = -1.0f;

    /// <summary>
    /// One indicator object per page, in page order. The list is rebuilt only when its count
    /// differs from NumPages.
    /// </summary>
    private List<GameObject> m_CurPages = new List<GameObject>();

    /// <summary>
    /// Starts true so the first ScreenPostUpdate lays out the list.
    /// </summary>
    private bool m_Dirty = true;
    /// <summary>
    /// Marks the value cached by PagePosition as stale. SetDirty sets it, and PagePosition clears
    /// it after recomputing.
    /// </summary>
    private bool m_bCalcPagePosition = true;

    /// <summary>
    /// Page index used by the layout and by the enabled range in page mode. Only the paging methods
    /// and SetPage change it.
    /// </summary>
    private int m_CurrentPage;

    /// <summary>
    /// Invoked from UpdateElement with each laid-out element and its list index, once per element
    /// per rebuild, skipping an element that is being dragged horizontally.
    /// </summary>
    public CDralaviaGenericDelegate<Action<T, int>> ElementUpdated;

    protected T m_DraggingElement;
    protected T m_CurrentHoveringElement;
    protected T m_LastHoveringElement;
    protected Vector3 m_DraggingElementOffset;
    /// <summary>
    /// Pointer position from the last frame the button was held. The drop test on release uses it
    /// instead of the release-frame position.
    /// </summary>
    protected Vector3 m_LastMousePos;
    protected bool m_bHideArrowButtons;

    /// <summary>
    /// Set false after the first Swiping move and not set back in this class, so only that one move
    /// treats the current touch as the previous position.
    /// </summary>
    private bool m_bFirstSwipeAction = true;

    /// <summary>
    /// Starts in Swiping rather than NotSwiping, so a touch that is already moving is followed
    /// without the start threshold used in NotSwiping.
    /// </summary>
    private eSwipeState m_SwipeState = eSwipeState.Swiping;
    private Vector2 m_SwipeStartPosition;
    private Vector2 m_LastSwipePosition;
    private Vector2 m_CurrentSwipePosition;
    /// <summary>
    /// Scroll offset along the layout axis. After each SwipeUpdate it is clamped to [total, 0]
    /// horizontally, where total is negative, or [0, total] vertically.
    /// </summary>
    private float m_CurrentSwipeDistance;
    /// <summary>
    /// Coasting progress from 0 to 1. It grows by twice the frame time, so coasting lasts about
    /// half a second.
    /// </summary>
    private float m_CurSwipeDelta;

    /// <summary>
    /// Value cached by PagePosition, valid until the next SetDirty.
    /// </summary>
    private float m_fPagePosition;

    private event Action<T> ElementStartDragging;

    private event Action<T, T> ElementStopDragging;
    /// <summary>
    /// Every layout, drag, page and swipe computation reads this list. Where they use one element
    /// size, they take it from the first node.
    /// </summary>
    protected CDralaviaLinkedList<T> m_Elements = new CDralaviaLinkedList<T>();

    #endregion
    //=================================================
    //Public Implementations
    //=================================================
    #region FixedDraw_Public
    /// <summary>
    /// A reference to the left arrow button in the scene
    /// </summary>
    public CGuiButton ButtonArrowLeft
    {
        get { return m_ButtonArrowLeft; }
        set { m_ButtonArrowLeft = value; }
    }

    /// <summary>
    /// A reference to the right arrow button in the scene
    /// </summary>
    public CGuiButton ButtonArrowRight
    {
        get { return m_ButtonArrowRight; }
        set { m_ButtonArrowRight = value; }
    }

    /// <summary>
    /// A reference to the page root gui element
    /// </summary>
    public CGuiElement CurPageRoot
    {
        get { return m_CurPageRoot; }
        set { m_CurPageRoot = value; }
    }

    /// <summary>
    /// How wide should page indicators be from each other?
    /// </summary>
    public float CurPageOffset
    {
        get { return m_CurPageOffset; }
        set { m_CurPageOffset = value; }
    }

    /// <summary>
    /// A reference to the prefab of a page indicator
    /// </summary>
    public GameObject CurPagePrefab
    {
        get { return m_CurPagePrefab; }
        set { m_CurPagePrefab = value; }
    }

    /// <summary>
    /// How many elements exist on a page
    /// </summary>
    public int NumElementsPerPage
    {
        get { return m_NumElementsPerPage; }
        set
        {
            m_NumElementsPerPage = value;
            SetDirty();
        }
    }

    /// <summary>
    /// Which page are we currently showing
    /// </summary>
    public int CurrentPage
    {
        // There is no setter. IncrementPage, DecrementPage, ScreenUpdate and SetPage are what move
        // it.
        get { return m_CurrentPage; }
    }

    public virtual T CurrentHoveringElement
    {
        get { return m_CurrentHoveringElement; }
        set { m_CurrentHoveringElement = value; }
    }

    public virtual T LastHoveringElement
    {
        get { return m_LastHoveringElement; }
        set { m_LastHoveringElement = value; }
    }

    public float PaddingVertical
    {
        get { return m_PaddingVertical; }
        set
        {
            m_PaddingVertical = value;
            SetDirty();
        }
    }

    public float PaddingHorizontal
    {
        get { return m_PaddingHorizontal; }
        set
        {
            m_PaddingHorizontal = value;
            SetDirty();
        }
    }

    public CGuiElement.EAlignH HorizontalAlignment
    {
        get { return m_ElementHorizontalAlignment; }
        set
        {
            m_ElementHorizontalAlignment = value;
            SetDirty();
        }
    }

    public CGuiElement.EAlignV VerticalAlignment
    {
        get { return m_ElementVerticalAlignment; }
        set
        {
            m_ElementVerticalAlignment = value;
            SetDirty();
        }
    }
    public float DraggingElementZOffset
    {
        get { return m_DraggingElementZOffset; }
        set
        {
            m_DraggingElementZOffset = value;
            SetDirty();
        }
    }

    public GameObject ArrowRight
    {
         get { return m_ArrowRightGameObject; }
    }

    public GameObject ArrowLeft
    {
        get { return m_ArrowLeftGameObject; }
    }

    public bool DragDropEnabled
    {
        get { return m_bDragDropEnabled; }
        set { m_bDragDropEnabled = value; }
    }

    /// <summary>
    /// the first Element of the list in active SwipeArea
    /// </summary>
    public int StartActivePos
    {
        get
        {
            // Index of the first element on the current page. With page 2 and 6 per page this
            // gives 12, and EndActivePos then gives 18.
            return m_CurrentPage * m_NumElementsPerPage;
        }
    }

    /// <summary>
    /// the end (exclusive) of the active SwipeArea in the list
    /// </summary>
    public int EndActivePos
    {
        get
        {
            return StartActivePos + m_NumElementsPerPage;
        }
    }

    public float ChildElementZOffset
    {
        get { return m_ChildElementZOffset; }
        set { m_ChildElementZOffset = value; }
    }

    public CGuiElement.EAlignH ElementHorizontalAlignment
    {
        get { return m_ElementHorizontalAlignment; }
        set { m_ElementHorizontalAlignment = value; }
    }

    public CGuiElement.EAlignV ElementVerticalAlignment
    {
        get { return m_ElementVerticalAlignment; }
        set { m_ElementVerticalAlignment = value; }
    }

    /// <summary>
    /// Monobehaviour's Start function
    /// </summary>
    public override void Start()
    {
        // Fills in button references from the arrow GameObjects only where none were set in the
        // inspector. The checks use Unity's object-to-bool conversion.
        base.Start();

        if (m_ArrowLeftGameObject && m_ButtonArrowLeft == null)
        {
            m_ButtonArrowLeft = m_ArrowLeftGameObject.GetComponent<CGuiButton>();
        }

        if (m_ArrowRightGameObject && m_ButtonArrowRight == null)
        {
            m_ButtonArrowRight = m_ArrowRightGameObject.GetComponent<CGuiButton>();
        }
    }

    public override void ScreenUpdate()
    {
        base.ScreenUpdate();

        // Drag handling runs first, so a drop that reorders the list and calls SetDirty is laid
        // out in this same frame's ScreenPostUpdate.
        DragUpdate();

        if (m_SwipeEnabled == false)
        {
            // Highest valid page index in page mode. 13 elements with 6 per page give 12 / 6 = 2.
            // An empty list gives -1 / 6, which C# truncates to 0.
            int maxPage = (m_Elements.Count - 1) / m_NumElementsPerPage;

            if (m_CurrentPage > maxPage)
            {
                // Steps back only one page per frame. After many elements are removed, the page
                // index comes back into range over several frames, each step with its slide
                // animation.
                DecrementPage();
            }
        }
        else
        {
            SwipeUpdate();
        }

    }

    public override void ScreenPostUpdate(CGuiElement _Parent)
    {
        base.ScreenPostUpdate(_Parent);

        //if we are animating, set a flag that we need to regen
        if (m_AnimationTime >= 0.0f)
        {
            SetDirty();
        }

        // A list that is not rendered keeps its dirty flag, so it is laid out once it becomes
        // visible again.
        if (m_Dirty && RenderActive)
        {
            RefreshList();
            showPage();
            m_Dirty = false;
        }
    }
    #endregion

    //=================================================
    //Private and Internal Implementations
    //=================================================
    #region FixedDraw_Private

    void DragUpdate()
    {

        // With drag and drop off, no drags start, no drops happen and the hold-over-arrow paging
        // is skipped.
        if (!m_bDragDropEnabled)
        {
            return;
        }

        // The loop does not stop at the first hit. If several elements overlap the pointer, each
        // hit fires the start-drag event and the last one in list order becomes the dragged
        // element.
        if (Input.GetButtonDown("Fire1") && HitTest(Input.mousePosition))
        {
            foreach (T element in m_Elements)
            {
                Vector3 mousePos = Input.mousePosition;
                if (element.HitTest(mousePos))
                {
                    m_DraggingElement = element;

                    //The offset of dragging to be the offset between where the element currently is and where the click was./
                    m_DraggingElementOffset = element.transform.position - mousePos;

                    TriggerOnElementStartDragging(element);

                    // The z lift goes into the offset after the listeners have run, so each
                    // following frame places the element at pointer plus lifted offset.
                    m_DraggingElementOffset.z += DraggingElementZOffset;

                    //we use this as the dragging element can disappear before the end of the drag
                    m_LastMousePos = mousePos;
                }
            }
        }

        // Runs on every frame the button is held, whether or not an element is being dragged. The
        // only effect without a drag is that m_LastMousePos follows the pointer.
        if (Input.GetButton("Fire1"))
        {
            //Is there a currently Dragging?
            Vector3 newMousePos = Input.mousePosition;
            if (m_DraggingElement != null)
            {
                // The element follows the pointer and keeps the grab offset and z lift stored at
                // drag start.
                m_DraggingElement.transform.position = newMousePos + m_DraggingElementOffset;

                // Finds the first element under the pointer other than the dragged one and the
                // current hover. Staying over the same element changes nothing, and moving to a
                // new one pushes the old hover into LastHoveringElement.
                foreach (T element in m_Elements)
                {
                    if ((element != m_DraggingElement) && (element != CurrentHoveringElement) && element.HitTest(newMousePos))
                    {
                        if (CurrentHoveringElement != LastHoveringElement)
                        {
                            LastHoveringElement = CurrentHoveringElement;
                        }
                        CurrentHoveringElement = element;
                        break;
                    }
                }

                if (m_ButtonArrowLeft != null && m_ButtonArrowLeft.HitTest(newMousePos))
                {
                    // On the first frame over the left arrow only the flag is set. After that the
                    // time adds up until it passes DragPageButtonTime, the page goes back and the
                    // flag clears, so holding on keeps paging once per wait.
                    if (m_bHitLeftButton)
                    {
                        m_DragPageButtonElapsedTime += Time.deltaTime;
                        if (m_DragPageButtonElapsedTime > m_DragPageButtonTime)
                        {
                            DecrementPage();
                            CDralaviaDebug.Log("PageDecrementedAction");
                            m_DragPageButtonElapsedTime = 0.0f;
                            m_bHitLeftButton = false;
                        }
                    }
                    else
                    {
                        m_bHitLeftButton = true;
                        CDralaviaDebug.Log("HitLeftButton");
                    }
                }
                else if (m_ButtonArrowRight != null && m_ButtonArrowRight.HitTest(newMousePos))
                {
                    // Same wait-then-page rule as the left arrow, moving forwards with
                    // IncrementPage.
                    if (m_bHitRightButton)
                    {
                        m_DragPageButtonElapsedTime += Time.deltaTime;
                        if (m_DragPageButtonElapsedTime > m_DragPageButtonTime)
                        {
                            IncrementPage();
                            m_DragPageButtonElapsedTime = 0.0f;
                            m_bHitRightButton = false;
                        }
                    }
                    else
                    {
                        m_bHitRightButton = true;
                    }
                }
            }

            m_LastMousePos = newMousePos;
        }
        else if (m_DraggingElement != null)
        {
            // Release frame of a drag: the arrow-hover state is cleared so the next drag starts
            // its wait from zero.
            m_bHitLeftButton = false;
            m_bHitRightButton = false;
            CDralaviaDebug.Log("Reset");
            m_DragPageButtonElapsedTime = 0.0f;

            //We've finished dragging; Find out what the target was and swap!
            bool bDropped = false;
            int count = 0;
            foreach (T element in m_Elements)
            {
                // The target must be under the last held pointer position and within the current
                // page's index range. With page 1 and 6 per page, only indices 6 to 11 can receive
                // the drop.
                if ((element != m_DraggingElement) && element.HitTest(m_LastMousePos) && count >= (m_CurrentPage * m_NumElementsPerPage) && count < (m_CurrentPage * m_NumElementsPerPage + m_NumElementsPerPage))
                {
                    // The dragged element moves to just before the target, and the target and the
                    // elements after it shift one slot on.
                    InsertBefore(m_DraggingElement, element);
                    //Tell the target that it has a new instance; We've stopped dragging/dropped.
                    TriggerOnElementStopDragging(m_DraggingElement, element);
                    bDropped = true;
                    // Stops right after the list changes, so the enumeration does not go on over
                    // the reordered list.
                    break;
                }
                count++;
            }

            if (!bDropped)
            {
                TriggerOnElementStopDragging(m_DraggingElement, null);
            }

            // RefreshList keeps each element's current local z, so the lift added at drag start is
            // taken off here. Otherwise it would stay after the drop.
            Vector3 pos = m_DraggingElement.transform.localPosition;
            pos.z -= DraggingElementZOffset;
            m_DraggingElement.transform.localPosition = pos;
            SetDirty();

            m_DraggingElement = null;
        }
    }

    public void SetArrowButtons(bool _active)
    {
        // While hidden, UpdateArrowButtonVisibility returns at once, so rebuilds do not bring the
        // arrows back until this is called with true.
        m_bHideArrowButtons = !_active;

        if (!m_bHideArrowButtons)
        {
            UpdateArrowButtonVisibility();
        }
        else
        {
            if (m_ButtonArrowLeft)
            {
                m_ButtonArrowLeft.Enabled = false;
                m_ButtonArrowLeft.RenderActive = false;
            }

            if (m_ButtonArrowRight)
            {
                m_ButtonArrowRight.Enabled = false;
                m_ButtonArrowRight.RenderActive = false;
            }
        }
        
    }

    public void UpdateArrowButtonVisibility()
    {
        if (m_bHideArrowButtons)
        {
            return;
        }

        // Despite its name, true here means the arrows may be shown. It turns false when every
        // element fits on one page, which hides both arrows.
        bool bHideArrows = true;
        if (m_Elements == null || m_Elements.Count <= NumElementsPerPage)
        {
            bHideArrows = false;
        }

        int currentPage;
        // Page mode uses the stored page. Swipe mode derives the page from the scroll offset,
        // rounded up for the left arrow.
        if (!m_SwipeEnabled)
        {
            currentPage = CurrentPage;
        }
        else
        {
            currentPage = CalcCurrentPage(false);
        }

        if (m_ButtonArrowLeft)
        {
            // The left arrow shows only past the first page, and only if the list spans more than
            // one page.
            bool leftArrow = currentPage > 0 ? bHideArrows : false;
            m_ButtonArrowLeft.Enabled = leftArrow;
            m_ButtonArrowLeft.RenderActive = leftArrow;
        }

        if (m_ButtonArrowRight)
        {
            if (m_SwipeEnabled)
            {
                // For the right arrow the page is rounded down. At a scroll position of 1.4 pages
                // the left arrow sees page 2 and the right arrow sees page 1, so both arrows show
                // between pages.
                currentPage = CalcCurrentPage(true);
            }

            bool rightArrow = false;
            if (!IsVertical)
            {
                rightArrow = currentPage < GetMaxPage();
            }
            else
            {
                // In vertical mode the last page is the one whose shown rows reach the final
                // element. With 10 elements, 4 per page and 6 shown, this gives (9 - 2) / 4 = 1.
                rightArrow = currentPage < ((m_Elements.Count - 1) - (NumVerticalElementsShown - m_NumElementsPerPage)) / m_NumElementsPerPage;
            }

            m_ButtonArrowRight.Enabled = rightArrow ? bHideArrows : false;
            m_ButtonArrowRight.RenderActive = rightArrow ? bHideArrows : false;
        }
    }

    protected virtual void RefreshList()
    {
        // Runs even for an empty list, so the arrows hide once everything fits.
        UpdateArrowButtonVisibility();

        // The layout reads the first node's size, so an empty list skips positioning.
        if (m_Dirty && m_Elements.Count > 0)
        {
            // The column count is used with % and / below, so it is raised to at least 1 to avoid
            // division by zero.
            if (m_iNumElementsHorizontal < 1)
            {
                m_iNumElementsHorizontal = 1;
            }

            Vector2 horRowWidth, horElementStart, horElementSpacing;
            if (!IsVertical)
            {
                // Every slot uses the first element's size. With width 100, fill 10 and 3 columns,
                // a page row is 330 wide and elements are 110 apart.
                horRowWidth = new Vector2(m_Elements.First.Value.Size.x, 0);
                horRowWidth.x = (m_Elements.First.Value.Size.x + m_fHorizontalFillPadding) * m_iNumElementsHorizontal;
                horElementSpacing = new Vector2(m_Elements.First.Value.Size.x + m_fHorizontalFillPadding, 0);
            }
            else
            {
                // In vertical mode the same sums run along y: one page of rows spans (height +
                // fill) × columns, and each step moves down by height + fill.
                horRowWidth.x = 0;
                horRowWidth.y = (m_Elements.First.Value.Size.y + m_fHorizontalFillPadding) * (m_iNumElementsHorizontal);
                horElementSpacing = new Vector2(0, m_Elements.First.Value.Size.y + m_fHorizontalFillPadding);
            }

            // horElementStart receives the step from one row to the next: minus the first
            // element's height when rows grow downwards, plus it for bottom alignment, and zero
            // when a page is a single row.
            Vector3 startpos = GetStartPos(out horElementStart);

            float paddingVertical = PaddingVertical;
            float paddingHorizontal = PaddingHorizontal;

            // For bottom and right alignment the padding changes sign, so it pushes inward from
            // that edge instead of outward.
            if (VerticalAlignment == EAlignV.Bottom)
            {
                paddingVertical = -PaddingVertical;
            }

            if (HorizontalAlignment == EAlignH.Right)
            {
                paddingHorizontal = -PaddingHorizontal;
            }

            startpos.x += paddingHorizontal;
            startpos.y += paddingVertical;

            //Where, horizontally in startPos do we move forwards to?
            Vector2 pos = new Vector2();
            int count = 0;

            Vector2 dragOffsetDelta = new Vector2();

            Vector2 swipeOffset = new Vector2();

            // SmoothInterpolate(A, 0, t) equals A × (1 − sin(t·π/2)). In page mode that remaining
            // offset is applied whole, so elements start one page away and slide in.
            if (m_AnimationTime >= 0)
            {
                m_AnimationTime += Time.deltaTime;

                swipeOffset = m_AnimationOffset;
                swipeOffset = SmoothInterpolate(swipeOffset, new Vector2(), Mathf.Clamp(m_AnimationTime / m_PageAnimationDuration, 0.0f, 1.0f));

                if (m_SwipeEnabled)
                {
                    // In swipe mode the offset becomes this frame's step, A × sin(t·π/2), and the
                    // pending offset shrinks by it. With A = −110 and t = 0.5 the step is about
                    // −77.8 and −32.2 stays pending. At t = 1 the whole remainder is used.
                    swipeOffset = m_AnimationOffset - swipeOffset;
                    m_AnimationOffset -= swipeOffset;
                }

                // Ends the animation once its duration has passed. m_AnimationTime goes back to
                // −1, so ScreenPostUpdate stops forcing rebuilds.
                if (m_AnimationTime > m_PageAnimationDuration)
                {
                    m_AnimationTime = -1.0f;
                    m_AnimationOffset = new Vector2();
                }
            }

            // Applies the animation step to the scroll distance. The whole distance then becomes
            // the layout offset along the axis, replacing the per-frame step.
            if (m_SwipeEnabled)
            {
                if (!IsVertical)
                {
                    m_CurrentSwipeDistance -= swipeOffset.x;
                }
                else
                {
                    m_CurrentSwipeDistance -= swipeOffset.y;
                }

                swipeOffset = Vector2.zero;

                if (!IsVertical)
                {
                    swipeOffset += new Vector2(m_CurrentSwipeDistance, 0.0f);
                }
                else
                {
                    swipeOffset += new Vector2(0.0f, m_CurrentSwipeDistance);
                }
            }

            foreach (T element in m_Elements)
            {
                if (!IsVertical)
                {
                    // Horizontal page offset relative to the current page. With 6 per page on page
                    // 0, element 7 is on page 1, so it is shifted right by one row width plus
                    // PagePadding.
                    pos = (count / NumElementsPerPage - CurrentPage) * (horRowWidth + new Vector2(m_PagePadding, 0)); //N.B. Page -1
                    // A horizontally dragged element is not placed, enabled or reported. Its slot
                    // still advances the cursor, so a gap stays where it was.
                    if (element == m_DraggingElement)
                    {
                        dragOffsetDelta += horElementSpacing;
                        if ((count + 1) % m_iNumElementsHorizontal == 0)
                        {
                            dragOffsetDelta.x = 0;
                            dragOffsetDelta += horElementStart;
                        }
                        count++;
                        if (count % NumElementsPerPage == 0)
                        {
                            dragOffsetDelta = new Vector2();
                        }
                        continue;
                    }
                }
                else
                {
                    // Vertical page offset, pointing downwards. With 4 per page, 1 column, height
                    // 50 and no padding, element 5 on page 1 gets (0, −200), four rows below page
                    // 0.
                    pos = -NumElementsPerPage * (count / NumElementsPerPage - CurrentPage) * (horRowWidth + new Vector2(0, m_PagePadding)); //N.B. Page -1
                }
                //Get the Offset From - The offset of the position of the element that is used for positioning
                Vector3 offsetFrom = new Vector3();
                // The element is placed by its own alignment point. Adding half or all of its
                // width, and minus half or all of its height, puts its top-left corner at the
                // slot. The final local position is the start position, plus the slot cursor
                // (keeping the current local z), plus this correction, the page offset and the
                // swipe offset.
                switch (element.AlignH)
                {
                    case EAlignH.Left:
                        {
                            break;
                        }
                    case EAlignH.Center:
                        {
                            offsetFrom.x = element.Size.x / 2;
                            break;
                        }
                    case EAlignH.Right:
                        {
                            offsetFrom.x = element.Size.x;
                            break;
                        }
                    default:
                        {
                            throw new ArgumentOutOfRangeException();
                        }
                }

                switch (element.AlignV)
                {
                    case EAlignV.Top:
                        {
                            break;
                        }
                    case EAlignV.Center:
                        {
                            offsetFrom.y = -element.Size.y / 2;
                            break;
                        }
                    case EAlignV.Bottom:
                        {
                            offsetFrom.y = -element.Size.y;
                            break;
                        }
                    default:
                        {
                            throw new ArgumentOutOfRangeException();
                        }
                }

                //move the positions
                element.transform.localPosition = startpos + new Vector3(dragOffsetDelta.x, dragOffsetDelta.y, element.transform.localPosition.z) + offsetFrom + new Vector3(pos.x, pos.y, 0) + new Vector3(swipeOffset.x, swipeOffset.y, 0);

                //append the horizontal position
                //move cursor forwards
                if (!IsVertical)
                {
                    // Moves the cursor one column to the right. After each full row, such as after
                    // index 2 with 3 columns, x goes back to 0 and the row step moves it to the
                    // next row.
                    dragOffsetDelta += horElementSpacing;
                    if ((count + 1) % m_iNumElementsHorizontal == 0)
                    {
                        dragOffsetDelta.x = 0;
                        dragOffsetDelta += horElementStart;
                    }
                }
                else
                {
                    // In vertical mode each element moves the cursor down one step, with no column
                    // wrapping.
                    dragOffsetDelta -= horElementSpacing;                    
                }

                //switch off those elements not currently displayed
                if (!SwipeEnabled)
                {
                    // In page mode only the elements of the current page are enabled. In swipe
                    // mode all are enabled, since scrolling can bring any of them into view.
                    if (count >= StartActivePos && count < EndActivePos)
                    {
                       element.Enabled = true;
                    }
                    else
                    {
                        element.Enabled = false;
                    }
                }
                else
                {
                    element.Enabled = true;
                    
                }
                // Reports the element with its list index, then moves the index on.
                UpdateElement(element, count++);

                // At each page boundary the cursor goes back to the page's top-left, and the page
                // offset then sets where that page appears.
                if (count % NumElementsPerPage == 0)
                {
                    dragOffsetDelta = Vector2.zero;
                }
                
            }

            m_Dirty = false;
        }
    }

    /// <summary>
    /// Adds the scroll distance to the positions and sets it and the animation offset to zero
    /// inside the loop. With an empty list neither field is reset.
    /// </summary>
    public void ResetListPosition()
    {
        foreach (T element in m_Elements)
        {
            if (IsVertical)
            {
                element.transform.localPosition += new Vector3(0.0f, m_CurrentSwipeDistance, 0.0f);
            }
            else
            {
                element.transform.localPosition += new Vector3(m_CurrentSwipeDistance, 0.0f, 0.0f);
            }
            m_CurrentSwipeDistance = 0.0f;
            m_AnimationOffset = Vector2.zero;
        }

        CDralaviaDebug.Log("!!!!!!!!! m_CurrentSwipeDistance " + m_CurrentSwipeDistance);
        
    }

    /// <summary>
    /// Override point for subclasses. The base version only forwards the element and its list index
    /// to ElementUpdated.
    /// </summary>
    protected virtual void UpdateElement(T element, int pos)
    {
        TriggerOnElementUpdated(element, pos);
    }

    private void TriggerOnElementUpdated(T element, int pos)
    {
        if (ElementUpdated != null)
        {
            ElementUpdated.Invoke(element, pos);
        }
    }

    /// <summary>
    /// Returns the top-left of the first slot in local coordinates, with y growing upwards, and
    /// gives out the step from one row to the next. The list must be non-empty, since the first
    /// node's size is read.
    /// </summary>
    Vector2 GetStartPos(out Vector2 delta)
    {
        //Where are we gonna start placing these elements
        Vector2 topLeft = GetThisTopLeft();

        delta = new Vector2();
        delta.y = -m_Elements.First.Value.Size.y;

        switch (VerticalAlignment)
        {
            case EAlignV.Top:
                {
                    break;
                }
            case EAlignV.Center:
                {
                    //Turns out, to center it, we have to work out how much vertical space the whole page will take.
                    float verticalTotal = 0;

                    // Centering starts from the vertical middle of this element, then moves up by
                    // half the height of the rows shown.
                    topLeft.y -= Size.y * 0.5f;

                    int numShownElements = Mathf.Min(NumElementsPerPage, m_Elements.Count);
                    // Number of rows on a page. With 7 elements, 3 columns and 6 per page, this
                    // gives min(6, 3) = 3, then min(3, 2) = 2, and the check below keeps 2.
                    numShownElements = Mathf.Min(NumElementsPerPage, m_Elements.Count / m_iNumElementsHorizontal + ((m_Elements.Count % m_iNumElementsHorizontal) == 0 ? 0 : 1));
                    numShownElements = Mathf.Min(numShownElements, NumElementsPerPage / m_iNumElementsHorizontal + ((NumElementsPerPage % m_iNumElementsHorizontal) == 0 ? 0 : 1));
                    if (m_Elements.Count >= m_iNumElementsHorizontal)
                    {
                        numShownElements = Mathf.Min(numShownElements, Mathf.CeilToInt((float)m_Elements.Count / (float)m_iNumElementsHorizontal));
                    }
                    // Sums the heights of that many elements, taken from the start of the list,
                    // and uses half of the sum as the upward shift from the middle.
                    LinkedListNode<T> loopElement = m_Elements.First;
                    for (int i = 0; i < numShownElements && (i < m_Elements.Count); i++)
                    {
                        verticalTotal += loopElement.Value.Size.y;
                        loopElement = loopElement.Next;
                    }

                    verticalTotal /= 2;

                    topLeft.y += verticalTotal;

                    break;
                }
            case EAlignV.Bottom:
                {
                    // The start moves to the bottom edge, raised by one element height so the
                    // first row fits. The row step becomes positive, so later rows stack upwards.
                    topLeft.y += -Size.y + m_Elements.First.Value.Size.y;
                    delta = new Vector2();
                    delta.y = m_Elements.First.Value.Size.y;
                    break;
                }
            default:
                {
                    throw new ArgumentOutOfRangeException();
                }
        }

        switch (HorizontalAlignment)
        {
            case EAlignH.Left:
                {
                    break;
                }
            case EAlignH.Center:
                {
                    float horizontalTotal = 0;

                    // Horizontal centering moves left from the middle by half of one row's width.
                    // With 3 columns, width 100 and fill 10, that is 330 / 2 = 165.
                    topLeft.x += Size.x * 0.5f;

                    int numElementsShownHorizontal = Mathf.Min(m_iNumElementsHorizontal, m_Elements.Count);
                    LinkedListNode<T> element = m_Elements.First;
                    for (int i = 0; i < numElementsShownHorizontal; i++)
                    {
                        horizontalTotal += element.Value.Size.x;
                        horizontalTotal += m_fHorizontalFillPadding;
                        element = element.Next;
                    }

                    horizontalTotal /= 2;
                    topLeft.x -= horizontalTotal;

                    break;
                }
            case EAlignH.Right:
                {
                    // Right alignment starts at the right edge of this element.
                    topLeft.x += Size.x;
                    break;
                }
            default:
                {
                    throw new ArgumentOutOfRangeException();
                }
        }

        // When a page holds exactly one row, the cursor resets at the page boundary before a row
        // step would matter, so the step is set to zero.
        if(m_NumElementsPerPage == m_iNumElementsHorizontal)
        {
            delta.y = 0;
        }
        return topLeft;
    }

    protected Vector2 GetThisTopLeft()
    {
        Vector2 pos = new Vector2();
        //First, where are we gonna start drawing the elements? The top left of this
        pos = GetRelativeAnchor();
        // The anchor from GetRelativeAnchor is taken as this element's center. Half the width to
        // the left and half the height up gives the top-left corner.
        pos.x -= 0.5f * Size.x; //x $ y are centered
        pos.y += 0.5f * Size.y;
        return pos;
    }

    public void InsertBefore(T insertingElement, T targetElement)
    {
        // Removing first keeps the element from being in the list twice. The target has to be in
        // the list for Find to return a node to insert before.
        m_Elements.Remove(insertingElement);
        m_Elements.AddBefore(m_Elements.Find(targetElement), insertingElement);
        SetDirty();
    }
    protected virtual void TriggerOnElementStopDragging(T element, T targetElement)
    {
        if (ElementStopDragging != null)
        {
            ElementStopDragging(element, targetElement);
        }
    }
    protected virtual void TriggerOnElementStartDragging(T element)
    {
        if (ElementStartDragging != null)
        {
            ElementStartDragging(element);
        }
    }

    /// <summary>
    /// Builds the new order in a temporary List and then refills the linked list, so element
    /// indices and pages change at the next rebuild.
    /// </summary>
    public void SortElements(IComparer<T> _comparer)
    {

        List<T> tempList = new List<T>(m_Elements.Count);
        foreach (T element in m_Elements)
        {
            tempList.Add(element);
        }

        // List.Sort is not stable, so elements the comparer finds equal may change their relative
        // order.
        tempList.Sort(_comparer);

        m_Elements.Clear();
        for (int i = 0; i < tempList.Count; i++)
        {
            m_Elements.AddLast(tempList[i]);
        }
        SetDirty();
    }

    public virtual void AppendElement(T element, bool _addLast)
    {
        if (element != null)
        {
            // Null elements and elements already in the list are ignored, so appending twice has
            // no effect.
            if (!m_Elements.Contains(element))
            {
                //save the current local scale before doing any attachment to re-aply it afterwards
                Vector3 scale = element.transform.localScale;

                // Adding at the front moves every existing element one index on, which can move
                // elements to the next page.
                if (_addLast)
                {
                    m_Elements.AddLast(element);
                }
                else
                {
                    m_Elements.AddFirst(element);
                }
                element.SetParent(this);

                // Sets the world z to this object's z plus the child offset, then sets the local z
                // to the offset directly.
                Vector3 position = element.transform.position;
                position.z = transform.position.z + m_ChildElementZOffset;
                element.transform.position = position;

                position = element.transform.localPosition;
                position.z = m_ChildElementZOffset;

                element.transform.localPosition = position;
                // The element takes this list's layer, so cameras and raycasts filtered by layer
                // treat it like the list.
                element.SetLayer(gameObject.layer);

                //re-apply the original local scale
                element.transform.localScale = scale;

                SetDirty();

                //increase click tolerance (mis-clicks on swipe)
                CGuiButton[] buttonElements = element.GetComponentsInChildren<CGuiButton>();
                if (buttonElements != null && buttonElements.Length > 0)
                {
                    foreach (CGuiButton curButton in buttonElements)
                    {
                        curButton.SwipeTolerance = 20;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removes an Element from the list
    /// </summary>
    /// <param name="element"></param>
    public virtual void RemoveElement(T element)
    {
        m_Elements.Remove(element);
        // Destroys the element's GameObject even if it was not in the list. Unity carries out the
        // destruction at the end of the frame.
        GameObject.Destroy(element.gameObject);
        SetDirty();
    }

    /// <summary>
    /// Removes all Elements from the list
    /// </summary>
    public void RemoveAllElements()
    {
        // The scroll offset is reset before the elements are destroyed.
        ResetListPosition();
        foreach (T element in m_Elements)
        {
            // The element is detached before Destroy, because Unity only destroys objects at the
            // end of the frame.
            element.SetParent((CGuiElement)null);
            GameObject.Destroy(element.gameObject);
        }
        m_Elements.Clear();
        SetDirty();
    }

    /// <summary>
    /// ContextMenu lets the inspector force a rebuild. The page-position cache is marked stale
    /// along with the layout.
    /// </summary>
    [ContextMenu("ForceRefresh")]
    public virtual void SetDirty()
    {
        m_Dirty = true;
        m_bCalcPagePosition = true;
    }

    [ExecuteInEditMode]
    void EditorUpdate()
    {
        // Forces a rebuild flag and runs the per-frame update. Positions are applied later, in
        // ScreenPostUpdate.
        m_Dirty = true;
        ScreenUpdate();
    }

    public bool OnGuiButtonReleased(CGuiButton button, string eventIdentifier)
    {
        CDralaviaDebug.Log("OnGuiButtonReleased");

        if (button != null && m_ButtonArrowLeft != null)
        {
            CDralaviaDebug.Log(button.name + " " + m_ButtonArrowLeft.name);
        }

        // Matches the released button against the arrow references. Returns false in every case.
        if (button == m_ButtonArrowLeft)
        {
            DecrementPage();
        }
        else if (button == m_ButtonArrowRight)
        {
            IncrementPage();
        }

        return false;
    }

    protected void DecrementPage()
    {
        if (m_SwipeEnabled == false)
        {
            // Page mode: at page 0 nothing happens. Otherwise the page index drops, the indicators
            // update, and the list starts one page to the left (or down) and slides to rest.
            if (m_CurrentPage > 0)
            {
                --m_CurrentPage;
                showPage();

                if (!IsVertical)
                {
                    m_AnimationOffset = new Vector2(-m_Elements.First.Value.Size.x, 0);
                    m_AnimationOffset = new Vector2(-GetPageSize(), 0);
                }
                else
                {
                    m_AnimationOffset = new Vector2(0, GetPageSize());
                }

                // Starting the time at 0 makes ScreenPostUpdate rebuild every frame until the
                // animation ends.
                m_AnimationTime = 0.0f;

                SetDirty();
           
        }
        }
        else
        {
            // Swipe mode: the target is the page reached by rounding the current position up,
            // minus one page. Horizontal distances are negative, so with distance −330 and page
            // size 110, page 3 gives −330 + 110 = −220.
            float posOffset = CalcCurrentPage(false) * GetPageSize();

            if (m_CurrentSwipeDistance < 0)
            {
                posOffset *= -1;
            }

            float animPos = 0;

            if (!IsVertical)
            {
                animPos += GetPageSize();
            }
            else
            {
                animPos -= GetPageSize();
            }

            posOffset += animPos;

            // Clamping keeps the target in the scroll range. animPos becomes the length of the
            // move, 110 in the example above.
            float curSwipeOffset = ClampCurrentSwipeDistance(posOffset);
            animPos = Mathf.Abs(curSwipeOffset - m_CurrentSwipeDistance);

            // At the start of the range the target clamps to the current distance. Adding the
            // near-zero gap and clamping again still gives about zero, so the animation moves
            // nothing.
            if (Mathf.Abs(animPos) <= 0.1f )
            {
                posOffset += animPos;

                curSwipeOffset = ClampCurrentSwipeDistance(posOffset);
                animPos = Mathf.Abs(curSwipeOffset - m_CurrentSwipeDistance);

            }

            // A negative horizontal offset makes RefreshList raise the distance towards 0, which
            // moves back one page. In vertical mode the positive offset lowers it.
            if (!IsVertical)
            {
                m_AnimationOffset = new Vector2(-animPos, 0);
            }
            else
            {
                m_AnimationOffset = new Vector2(0, animPos);
            }

            m_AnimationTime = 0.0f;

            SetDirty();
        }
    }

    protected void IncrementPage()
    {
        CDralaviaDebug.Log("IncrementPage");
        if (m_SwipeEnabled == false)
        {
            // Page mode moves forwards only while pages remain. With 13 elements and 6 per page,
            // pages run 0 to 2.
            if (m_CurrentPage < (m_Elements.Count - 1) / m_NumElementsPerPage)
            {
                ++m_CurrentPage;
                showPage();

                if (!IsVertical)
                {
                    m_AnimationOffset = new Vector2(m_Elements.First.Value.Size.x, 0);
                    m_AnimationOffset = new Vector2(GetPageSize(), 0);
                }
                else
                {
                    m_AnimationOffset = new Vector2(0, -GetPageSize());
                }

                m_AnimationTime = 0.0f;

                SetDirty();
                
            }
        }
        else
        {
            // Swipe mode: the target is the page reached by rounding the current position down,
            // plus one page step. The target is then clamped and animated like DecrementPage, in
            // the opposite direction.
            float posOffset = CalcCurrentPage( true) * GetPageSize();

            if (m_CurrentSwipeDistance < 0)
            {
                posOffset *= -1;
            }

            float animPos = 0;

            if (!IsVertical)
            {
                animPos -= GetPageSize();
            }
            else
            {
                animPos += GetPageSize();
            }

            posOffset += animPos;

            float curSwipeOffset = ClampCurrentSwipeDistance(posOffset);
            animPos = Mathf.Abs(curSwipeOffset - m_CurrentSwipeDistance);

            if (Mathf.Abs(animPos) <= 0.1f)
            {
                posOffset += animPos;

                curSwipeOffset = ClampCurrentSwipeDistance(posOffset);
                animPos = Mathf.Abs(curSwipeOffset - m_CurrentSwipeDistance);

            }

            // A positive horizontal offset makes RefreshList lower the distance, further from 0,
            // which moves forwards. In vertical mode the negative offset raises it.
            if (!IsVertical)
            {
                m_AnimationOffset = new Vector2(animPos, 0);
            }
            else
            {
                m_AnimationOffset = new Vector2(0, -animPos);
            }

            m_AnimationTime = 0.0f;

            SetDirty();
        }
    }

    public void SetPage(int page)
    {
        // The page is clamped to 0 up to the last page. With an empty list, −1 / perPage truncates
        // to 0, so page 0 is used.
        page = Mathf.Clamp(page, 0, (m_Elements.Count - 1) / m_NumElementsPerPage);
        m_CurrentPage = page;
        showPage();
        // No animation offset is set, so the new page appears at once on the next rebuild.
        SetDirty();
    }

    /// <summary>
    /// Smoothly interpolates from start to end along a sine-shaped curve.
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <param name="interpolator">Normalised progress, 0 to 1</param>
    /// <returns></returns>
    private Vector2 SmoothInterpolate(Vector2 start, Vector2 end, float interpolator)
    {
        // −cos(t·π/2 + π/2) equals sin(t·π/2): t = 0 gives start, t = 0.5 moves about 70.7% of the
        // way, and t = 1 gives end. The curve moves fast at first and eases out.
        return start + (end - start) * (-1.0f * Mathf.Cos(1.570796325f /*PI/2*/ * interpolator + 1.570796325f /*PI/2*/));
    }

    public int NumPages
    {
        get
        {
            // Rounds up, so a partly filled last page counts: 13 elements with 6 per page give 3
            // pages, and an empty list gives 0.
            return Mathf.CeilToInt((float)m_Elements.Count / (float)m_NumElementsPerPage);
        }
    }

    private void showPage()
    {
        // Indicators are destroyed and recreated only when the page count changes. Without a
        // prefab none are created, so the rebuild runs on every call.
        if (m_CurPages.Count != NumPages)
        {
            //clear out indicators
            foreach (GameObject indicator in m_CurPages)
            {
                GameObject.Destroy(indicator);
            }
            m_CurPages.Clear();

            //and create new indicators:
            for (int i = 0; i < NumPages; ++i)
            {
                if (m_CurPagePrefab != null)
                {
                    GameObject newIndicator = GameObject.Instantiate(m_CurPagePrefab) as GameObject;
                    newIndicator.transform.parent = m_CurPageRoot.transform;
                    Vector3 pos = newIndicator.transform.localPosition;

                    if (!IsVertical)
                    {
                        // Indicators are spaced CurPageOffset apart, starting at −offset × pages /
                        // 2. With 3 pages and offset 20 they sit at −30, −10 and 10. m_CurPageRoot
                        // must be set whenever a prefab is.
                        pos = new Vector3(-(m_CurPageOffset * (NumPages / (float)2)) + (m_CurPageOffset * i), 0, 0);
                    }
                    else
                    {
                        pos = new Vector3(0, -(m_CurPageOffset * (NumPages / (float)2)) + (m_CurPageOffset * i), 0);
                    }

                    newIndicator.transform.localPosition = pos;
                    newIndicator.layer = gameObject.layer;
                    m_CurPages.Add(newIndicator);
                }
            }
        }

        for (int i = 0; i < NumPages; ++i)
        {
            if (m_CurPages.Count > i && m_CurPages[i] != null)
            {
                CGuiImage img = m_CurPages[i].GetComponent<CGuiImage>();
                if (img)
                {
                    Color col = img.Sprite.color;
                    // The indicator of the current page is fully opaque and the others are half
                    // transparent. The highlight follows m_CurrentPage, which swiping does not
                    // change.
                    col.a = i != m_CurrentPage ? 0.5f : 1.0f;
                    img.Sprite.color = col;
                }
            }
        }
    }

    #endregion


    //=================================================
    //Swipe Stuff
    //=================================================
    #region SWIPE

    public bool SwipeEnabled
    {
        get
        {
            return m_SwipeEnabled;
        }
        set
        {
            m_SwipeEnabled = value;
        }
    }

    public bool SwipeSizeEnabled
    {
        get
        {
            return m_SwipeSizeEnabled;
        }
        set
        {
            m_SwipeSizeEnabled = value;
        }
    }

    public Vector2 SwipeSize
    {
        get
        {
            return m_vSwipeSize;
        }
        set
        {
            m_vSwipeSize = value;
        }
    }

    public eSwipeState SwipeState
    {
        get
        {
            return m_SwipeState;
        }
    }

    /// <summary>
    /// Setting this changes the scroll offset directly, with no SetDirty. SwipeUpdate clamps it on
    /// its next run.
    /// </summary>
    public float ListPosition
    {
        get
        {
            return m_CurrentSwipeDistance;
        }
        set
        {
            m_CurrentSwipeDistance = value;
        }
    }

    public float SwipeSpeed
    {
        get
        {
            return m_SwipeSpeed;
        }
        set
        {
            m_SwipeSpeed = value;
        }
    }

    public float SwipeDistance
    {
        get
        {
            return m_SwipeDistance;
        }
        set
        {
            m_SwipeDistance = value;
        }
    }

    private void SwipeUpdate()
    {
        // Swiping is skipped when everything fits on one page, or in vertical mode when every
        // element fits in the shown rows.
        if (m_Elements == null || m_Elements.Count <= NumElementsPerPage || (IsVertical && m_Elements.Count <= NumVerticalElementsShown))
        {
            return;
        }

        // When a global button filter exists and pressing both arrow buttons is disallowed, swipe
        // input is ignored for the frame.
        if (CGuiButton.s_ButtonFilters != null && m_ButtonArrowLeft != null && !CGuiButton.s_ButtonFilters.ButtonAllowed(m_ButtonArrowLeft, CStateObjects.EState.STATE_PRESSED) && m_ButtonArrowRight != null && !CGuiButton.s_ButtonFilters.ButtonAllowed(m_ButtonArrowRight, CStateObjects.EState.STATE_PRESSED))
        {
            return;
        }

        if (m_SwipeEnabled && m_Elements.Count > 0)
        {
            Vector2 position = Vector2.zero;

            bool bTouchpadDown = false;
            bool bTouchpadUp = false;
            bool bTouchpadMoving = false;

            // Only the first touch is read. Mouse input does not drive swipes. Without touches,
            // position stays zero and no phase flag is set.
            if (Input.touchCount > 0)
            {
                Touch touchInfo = Input.GetTouch(0);
                bTouchpadDown = touchInfo.phase == TouchPhase.Began;
                bTouchpadUp = touchInfo.phase == TouchPhase.Ended || touchInfo.phase == TouchPhase.Canceled;
                bTouchpadMoving = touchInfo.phase == TouchPhase.Moved || touchInfo.phase == TouchPhase.Stationary;
                position = touchInfo.position;
            }

            // Lifting the finger brings the arrows back and turns global scrolling back on, which
            // entering a swipe turned off.
            if (bTouchpadUp)
            {
                SetArrowButtons(true);
                CInputManager.Instance.EnableScrolling = true;
            }

            switch (m_SwipeState)
            {
                case eSwipeState.NotSwiping:
                    {
                        // A touch-down inside the list only records the start. The state changes
                        // once the finger moves.
                        if (bTouchpadDown)
                        {
                            if (HitTest(position))
                            {
                                m_SwipeStartPosition = position;
                                m_CurrentSwipePosition = position;
                                m_LastSwipePosition = position;
                            }
                        }

                        if (bTouchpadMoving)
                        {
                            // A swipe starts after the finger moves more than 2 units from the
                            // start (squared distance above 4) and is still inside the list.
                            if ((m_SwipeStartPosition - position).sqrMagnitude > 4.0f && HitTest(position))
                            {
                                m_SwipeState = eSwipeState.Swiping;

                                CInputManager.Instance.EnableScrolling = false;

                                m_SwipeStartPosition = position;
                                m_CurrentSwipePosition = position;
                            }
                        }
                    }
                    break;

                case eSwipeState.Swiping:
                    {
                        if (bTouchpadMoving)
                        {
                            // Each move adds the change since the last frame along the layout axis
                            // to the scroll distance.
                            if (!m_bFirstSwipeAction)
                            {
                                m_LastSwipePosition = m_CurrentSwipePosition;
                            }
                            else
                            {
                                m_LastSwipePosition = position;
                                m_bFirstSwipeAction = false;
                            }
                            m_CurrentSwipePosition = position;

                            if (!IsVertical)
                            {
                                m_CurrentSwipeDistance += m_CurrentSwipePosition.x - m_LastSwipePosition.x;
                            }
                            else
                            {
                                m_CurrentSwipeDistance += m_CurrentSwipePosition.y - m_LastSwipePosition.y;
                            }

                            SetDirty();
                        }
                        else
                        {
                            // On release, the last movement along the axis is the coasting speed.
                            // Only a movement above 0.2 starts PostSwipe; otherwise the list stops
                            // where it is.
                            if (bTouchpadUp)
                            {
                                m_SwipeState = eSwipeState.NotSwiping;
                                SetDirty();
                                float deltaSwipe;

                                if (!IsVertical)
                                {
                                    deltaSwipe = position.x - m_LastSwipePosition.x;
                                }
                                else
                                {
                                    deltaSwipe = position.y - m_LastSwipePosition.y;
                                }

                                if (Mathf.Abs(deltaSwipe) > 0.2f)
                                {
                                    m_SwipeSpeed = deltaSwipe;
                                    m_SwipeState = eSwipeState.PostSwipe;
                                    m_CurSwipeDelta = 0;
                                    SetDirty();
                                }
                            }
                        }
                    }
                    break;
                case eSwipeState.PostSwipe:
                    {
                        // A new touch during coasting stops it and goes straight back to Swiping
                        // from the touched point.
                        if (bTouchpadDown)
                        {
                            CInputManager.Instance.EnableScrolling = false;
                            m_SwipeState = eSwipeState.Swiping;
                            m_SwipeSpeed = 0;
                            m_CurrentSwipePosition = position;
                            m_LastSwipePosition = position;
                        }
                        else
                        {
                            // Coasting adds speed × (1 − sin(p·π/2)) each frame as p grows by
                            // twice the frame time. With speed 30 and p = 0.5 the frame adds about
                            // 8.8, and at p = 1 coasting stops.
                            m_CurSwipeDelta += Time.deltaTime * 2;
                            if (m_CurSwipeDelta >= 1.0f)
                            {
                                m_SwipeSpeed = 0;
                                m_SwipeState = eSwipeState.NotSwiping;
                                SetDirty();
                            }
                            else
                            {
                                float delta;

                                if (!IsVertical)
                                {
                                    delta = SmoothInterpolate(new Vector2(m_SwipeSpeed, 0), new Vector2(), m_CurSwipeDelta).x;
                                }
                                else
                                {
                                    delta = SmoothInterpolate(new Vector2(0, m_SwipeSpeed), new Vector2(), m_CurSwipeDelta).y;
                                }

                                m_CurrentSwipeDistance += delta;
                                SetDirty();
                            }
                        }
                    }
                    break;
            }

            // Clamping after every state keeps the distance in range. If coasting hit a limit,
            // coasting ends there.
            float preClampCurrentSwipeDistance = m_CurrentSwipeDistance;
            m_CurrentSwipeDistance = ClampCurrentSwipeDistance(m_CurrentSwipeDistance);

            if(preClampCurrentSwipeDistance != m_CurrentSwipeDistance && m_SwipeState == eSwipeState.PostSwipe)
            {
                m_SwipeSpeed = 0;
                m_SwipeState = eSwipeState.NotSwiping;
                SetDirty();
            }
        }
    }

    public override bool HitTestWorldCoords(Vector3 _vWorldPos)
    {
        Vector2 size = Size;
        // When swipe and the swipe-size option are both on, the hit area uses m_vSwipeSize instead
        // of this element's Size.
        if (SwipeEnabled && SwipeSizeEnabled)
        {
            size = SwipeSize;
        }

        return HitTestWorldCoords(_vWorldPos, size);
    }

    protected float ClampCurrentSwipeDistance(float _currentSwipeDistance)
    {
        float minY, maxY;
        // The range is [total, 0] horizontally, where total is negative because scrolling forwards
        // moves content left, and [0, total] vertically.
        if (!IsVertical)
        {
            minY = GetTotalSwipeDistance();
            maxY = 0.0f;
        }
        else
        {
            minY = 0.0f;
            maxY = GetTotalSwipeDistance();
        }

        float height = 0.0f;
        _currentSwipeDistance = Mathf.Clamp(_currentSwipeDistance, minY - height, maxY - height);

        return _currentSwipeDistance;
    }

    protected float GetTotalSwipeDistance()
    {
        if (!IsVertical)
        {
            // Counts how many columns the list can scroll. 14 elements, 6 per page and 3 columns
            // give (3 − 1) × 3 = 6 columns. The last page holds 2 elements, one short of a row, so
            // the count becomes 5.
            int numPage = (Mathf.CeilToInt((float)Elements.Count / NumElementsPerPage) - 1);
            int maxOffsetElements = numPage * m_iNumElementsHorizontal;
            int remainingElements = Elements.Count % NumElementsPerPage;
            if (remainingElements > 0)
            {
                if (remainingElements < NumElementsHorizontal) // the last page isn't fully filled -> the distance to "slide" is smaller.
                {
                    maxOffsetElements -= (NumElementsHorizontal - remainingElements);
                }
            }

            // Negative for horizontal scrolling. With 5 columns of width 100 and fill 10 the limit
            // is −550.
            return -((m_Elements.First.Value.Size.x + m_fHorizontalFillPadding) * maxOffsetElements);
        }

        // The vertical limit is the height of the rows beyond those shown. 10 elements, 6 shown
        // and a step of 50 give 200.
        return (m_Elements.First.Value.Size.y + m_fHorizontalFillPadding) * (Elements.Count - NumVerticalElementsShown);
    }

    protected float GetPageSize()
    {
        // Returns 0 for an empty list. The callers divide by this value.
        if (m_Elements == null || m_Elements.First == null ||  m_Elements.First.Value == null)
        {
            return 0.0f;
        }
        if (!IsVertical)
        {
            // In page mode one page is a whole row of columns. In swipe mode one page step is a
            // single element plus the fill, so arrows scroll one column or row at a time.
            if (!SwipeEnabled)
            {
                return (m_Elements.First.Value.Size.x + m_fHorizontalFillPadding) * NumElementsHorizontal;
            }

            return m_Elements.First.Value.Size.x + m_fHorizontalFillPadding;

        }
        if (!SwipeEnabled)
        {
            return (m_Elements.First.Value.Size.y + m_fHorizontalFillPadding) * NumElementsHorizontal;
        }

        return m_Elements.First.Value.Size.y + m_fHorizontalFillPadding;
        
    }

    protected int CalcCurrentPage(bool _increasing)
    {
        float animPos;
        if (!IsVertical)
        {
            animPos = m_AnimationOffset.x;
        }
        else
        {
            animPos = m_AnimationOffset.y;
        }

        // Page position is the distance left after any pending animation, divided by the page size
        // and rounded to hundredths. Rounding turns 1.9999 into 2.00, so rounding down and
        // rounding up both give 2.
        float pageOffset = Mathf.Round((((((Mathf.Abs(m_CurrentSwipeDistance - animPos)) * 100.0f) / GetPageSize())))) / 100.0f;

        int page;

        // Rounding down when moving forwards and up when moving back: at 2.27 pages, IncrementPage
        // starts from page 2 and DecrementPage from page 3.
        if (_increasing)
        {
            page = (int)pageOffset;
        }
        else
        {
            page = Mathf.CeilToInt(pageOffset);
        }

        return page;
    }

    public float PagePosition()
    {
        bool calcDone;
        return PagePosition(out calcDone);
    }

    public float PagePosition(out bool _calcDone)
    {
        _calcDone = false;

        // Computed with the same formula as CalcCurrentPage, but only after SetDirty has marked
        // the cache stale. _calcDone tells the caller whether this call recomputed it.
        if (m_bCalcPagePosition)
        {
            float animPos;
            if (!IsVertical)
            {
                animPos = m_AnimationOffset.x;
            }
            else
            {
                animPos = m_AnimationOffset.y;
            }

            m_fPagePosition = Mathf.Round((((((Mathf.Abs(m_CurrentSwipeDistance - animPos)) * 100.0f) / GetPageSize())))) / 100.0f;
            m_bCalcPagePosition = false;
            _calcDone = true;
        }

        return m_fPagePosition;
    }

    protected int GetMaxPage()
    {
        if (m_Elements == null || m_Elements.Count == 0)
        {
            return 0;
        }

        // Page mode uses the last page index. With 13 elements and 6 per page that is 2.
        if (!SwipeEnabled)
        {
            return (m_Elements.Count - 1) / m_NumElementsPerPage;
        }

        float maxY = GetTotalSwipeDistance();

        // In swipe mode this is the number of whole page steps in the scroll range. 550 / 110
        // gives 5.
        return (int)(Mathf.Abs(maxY) / GetPageSize());
    }

    #endregion
}
