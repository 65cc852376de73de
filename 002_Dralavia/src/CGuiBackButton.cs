using UnityEngine;
#if !DRALAVIA_NGUI
using Dralavia.Xml;
using Dralavia;

[ExecuteInEditMode]
public class CGuiBackButton
        : CGuiButton
{
    public CGuiBackButton()
    {
    }

    public override void ScreenUpdate()
    {
        if (IsVisible() && Enabled)
        {
            if (CInputManager.IsBackKeyReleased())
            {
                if (s_ButtonFilters == null || (s_ButtonFilters != null && s_ButtonFilters.ButtonAllowed(this)))
                {
                    CGuiButton.HighestPriority = float.MaxValue;
                    CGuiButton.HighestPriorityButton = this;
                    SetMouseOver(true);
                    State = CStateObjects.EState.STATE_PRESSED;
                    OnGuiButtonEvent(this, CStateObjects.EState.STATE_NORMAL, EventIdentifier);
                }
            }
        }
        base.ScreenUpdate();
    }
}

[ExecuteInEditMode]
public class CGuiButton
        : CGuiElement
{
    public CStateObjects m_StateObjects = new CStateObjects();

    [SerializeField]
    private CStateObjects.EState m_eState = CStateObjects.EState.STATE_NORMAL;

    public Vector3[] m_vStateScales = null;
    public bool m_bUseStateScales = false;
    private bool m_bMouseOver = false;
    private CStateObjects.EState m_eNextState = CStateObjects.EState.STATE_EOL;

    [SerializeField]
    private bool m_bSelected = false;

    [SerializeField]
    private bool m_bCheckButton = false;
    public bool m_bUseDefaultScales = true;

    [SerializeField]
    private string m_EventIdentifier = string.Empty;

    [SerializeField]
    private UnityEngine.GameObject m_SelectedObj = null;

    [SerializeField]
    private string m_SfxPress = string.Empty;
    private static string s_SfxPressDefault = string.Empty;

    [SerializeField]
    private float m_Priority = 0.0f;

    [SerializeField]
    private bool m_bIsGroupButton = false;

    private object m_UserData = null;
    private CGuiButtonGroupCallback m_GroupCallback = null;
    private CGuiButtonGroup m_ButtonGroup = null;

    // m_bLocked should not be serializable
    private bool m_bLocked = true;
    private static bool s_bBlockedByOtherButtons = false;

    private static float s_Priority = 0.0f;
    private static CGuiButton s_HighestPriorityButton = null;

    private float m_fStateTime = 0.0f;
    private Vector3 m_vLastScale = Vector3.zero;

    public static Vector3[] s_vStateScales = new Vector3[] { Vector3.zero, Vector3.one, new Vector3(1.1f, 1.1f, 1.0f), new Vector3(1.15f, 1.15f, 1.0f), Vector3.one };

    protected internal static CGuiButtonFilter s_ButtonFilters = null;
    public static void AddButtonFilter(IGuiButtonFilter _Filter, int _Priority)
    {
        if (s_ButtonFilters == null)
        {
            s_ButtonFilters = new CGuiButtonFilter();
        }
        s_ButtonFilters.AddFilter(_Filter, _Priority);
    }

    public static bool RemoveButtonFilter(IGuiButtonFilter _Filter)
    {
        if (s_ButtonFilters != null)
        {
            return s_ButtonFilters.RemoveFilter(_Filter);
        }
        return false; ;
    }

    public static int GetNumButtonFilters()
    {
        if (s_ButtonFilters != null)
        {
            return s_ButtonFilters.GetNumFilters();
        }
        else
        {
            return 0;
        }
    }

    public CStateObjects.EState State
    {
        get { return m_eState; }
        set { m_eState = value; }
    }

    protected void SetMouseOver(bool _bMouseOver)
    {
        m_bMouseOver = _bMouseOver;
    }

    public bool IsGroupButton
    {

        get { return m_bIsGroupButton; }
        set { m_bIsGroupButton = value; }
    }

    public CGuiButtonGroupCallback GroupCallback
    {
        get { return m_GroupCallback; }
        set { m_GroupCallback = value; }
    }


    #region Swipe Methods
    public void SetSwipeTolerance(bool _active)
    {
        SetSwipeTolerance(_active, 5f);
    }

    public void SetSwipeTolerance(bool _active, float _tolerance)
    {
        if (_active)
        {
            m_fSwipeTolerance = _tolerance;
        }
        else
        {
            m_fSwipeTolerance = -1f;
        }
    }

    public float SwipeTolerance
    {
        get { return m_fSwipeTolerance; }
        set { m_fSwipeTolerance = value; }
    }

    private float m_fSwipeTolerance = 0f;
    private bool m_bSwipeBegin = false;
    private float m_totalSwipeDistance = 0;
    private Vector2 m_LastSwipePosition;

    public void SwipeUpdate()
    {
        //dont check if swipe ist Active
        if (m_fSwipeTolerance <= 0) { return; }

        Vector2 PointerPos = Vector2.zero;
        bool TouchStart = false;
        bool TouchEnd = false;
        bool TouchHold = false; ;
        if (Input.touchCount > 0)
        {
            Touch t0 = Input.GetTouch(0);
            TouchStart = (t0.phase == TouchPhase.Began);
            TouchEnd = (t0.phase == TouchPhase.Canceled || t0.phase == TouchPhase.Ended);
            TouchHold = (t0.phase == TouchPhase.Moved || t0.phase == TouchPhase.Stationary);
            PointerPos = t0.position;
        }
        if (TouchStart && this.HitTest(PointerPos))
        {
            m_bSwipeBegin = true;
            m_totalSwipeDistance = 0;
            m_LastSwipePosition = PointerPos;
        }
        else if (m_bSwipeBegin && TouchHold != false)
        {
            //mouseover check not required (collected from swipeBegin event)
            if (HitTest(PointerPos))
            {
                m_totalSwipeDistance += (m_LastSwipePosition - PointerPos).magnitude;
                m_LastSwipePosition = PointerPos;
            }
        }
        else if (TouchEnd)
        {
            m_bSwipeBegin = false;
            m_totalSwipeDistance = 0;
        }
    }

    public bool SwipeCheck()
    {
        //dont check if swipe ist Active
        if (m_fSwipeTolerance <= 0) { return false; }

        if (m_bSwipeBegin && m_totalSwipeDistance > m_fSwipeTolerance)
        {
            return true;
        }
        return false;
    }
    #endregion

    private void SearchAndSetupButtonGroup()
    {
        if (gameObject.transform.parent && m_bIsGroupButton)
        {
            UnityEngine.GameObject Parent = (gameObject.transform.parent).gameObject;
            int DepthCounter = 1;

            while (Parent)
            {
                CGuiButtonGroup Group = Parent.GetComponent<CGuiButtonGroup>();
                if (Group)
                {
                    if (Group.AddButton(this, DepthCounter))
                    {
                        m_ButtonGroup = Group;
                    }
                    else
                    {
                        break;
                    }
                    if (m_bSelected)
                    {
                        m_ButtonGroup.Select(this);
                    }
                    break;
                }
                else if (Parent.transform && Parent.transform.parent)
                {
                    Parent = Parent.transform.parent.gameObject;
                }
                else
                {
                    Parent = null;
                }
                DepthCounter++;
            }
        }
    }

    public override void Start()
    {
        SearchAndSetupButtonGroup();

        m_eNextState = CStateObjects.EState.STATE_EOL;
        m_bMouseOver = false;

        //Update StateObjVisibility
        Vector3[] vTmp = m_bUseDefaultScales ? s_vStateScales : m_vStateScales;

        Vector3 InitScale = Vector3.one;
        if (!m_bSelected && vTmp.Length > ((int)m_eState))
        {
            InitScale = vTmp[(int)m_eState];
        }
        else if (vTmp.Length > 3)
        {
            InitScale = vTmp[3];
        }

        if (m_bUseStateScales)
        {
            transform.localScale = vTmp[(int)m_eState];
        }
        m_vLastScale = transform.localScale;
        
        base.Start();
    }

    public override void ScreenUpdate()
    {
        base.ScreenUpdate();
        if (!IsVisible() || !Enabled)
        {
            return;
        }
        if (m_vStateScales!=null && m_bUseStateScales)
        {
            UpdateScaling();
        }

        m_bMouseOver = false;
        if (HitTest(Input.mousePosition) && !BlockedByOtherButtons)
        {
            m_bMouseOver = true;
        }

        bool bGenericButtonPressedInput = Input.GetButton("Fire1");
        bool bGenericButtonPressedInputDown = Input.GetButtonDown("Fire1");

        if (m_eState == CStateObjects.EState.STATE_NORMAL && m_eNextState != CStateObjects.EState.STATE_DISABLED)
        {
            if (m_bMouseOver)
            {
                if (bGenericButtonPressedInputDown)
                {
                    ChangeState(CStateObjects.EState.STATE_PRESSED);
                }
            }
        }

        if (m_eState == CStateObjects.EState.STATE_OVER)
        {
            ChangeState(CStateObjects.EState.STATE_PRESSED);
        }

        if (m_eState == CStateObjects.EState.STATE_PRESSED && !bGenericButtonPressedInput)
        {
            ChangeState(CStateObjects.EState.STATE_NORMAL);
        }
    }

    private void ChangeState(CStateObjects.EState eWantedState)
    {
        if (eWantedState != m_eState && m_eNextState != eWantedState)
        {
            if (s_ButtonFilters == null || (s_ButtonFilters != null && s_ButtonFilters.ButtonAllowed(this)))
            {
                if (HighestPriority < m_Priority)
                {
                    if (HighestPriorityButton)
                    {
                        HighestPriorityButton.RestoreLastState();
                    }
                    HighestPriority = Priority;
                    HighestPriorityButton = this;
                    m_vLastScale = transform.localScale;
                    m_eNextState = eWantedState;
                    m_fStateTime = 0.0f;
                }
            }
        }
    }

    private void RestoreLastState()
    {
        m_eNextState = CStateObjects.EState.STATE_EOL;
    }

    public override void ScreenPostUpdate(CGuiElement _Parent)
    {
        base.ScreenPostUpdate(_Parent);

        if (!IsVisible() || !Enabled)
        {
            return;
        }

        if (m_eNextState != CStateObjects.EState.STATE_EOL && HighestPriority > Priority)
        {
            if (m_SfxPress != null && m_SfxPress.Length > 0)
            {
                if (m_SfxPress !="#NONE#")
                {
                    CAudioManager.Instance.Play(m_SfxPress, PlayType.Once);
                }
            }
            else if (s_SfxPressDefault != null && s_SfxPressDefault != string.Empty)
            {
                CAudioManager.Instance.Play(s_SfxPressDefault, PlayType.Once);
            }
        }

        if (m_eNextState != CStateObjects.EState.STATE_EOL && m_eState != m_eNextState)
        {
            if (m_eNextState == CStateObjects.EState.STATE_PRESSED && m_eState != CStateObjects.EState.STATE_PRESSED)
            {
                if (CAudioManager.Instance != null)
                {
                    if (m_SfxPress != null && m_SfxPress.Length > 0)
                    {
                        if (m_SfxPress != "#NONE#")
                        {
                            CAudioManager.Instance.Play(m_SfxPress, PlayType.Once);
                        }
                    }
                    else
                    {
                        CAudioManager.Instance.Play(s_SfxPressDefault, PlayType.Once);
                    }
                }
            }


            if (CheckButton && m_eNextState == CStateObjects.EState.STATE_PRESSED)
            {
                Selected = !Selected;
            }

            if (!m_bLocked)
            {
                if (!SwipeCheck())
                {
                    OnGuiButtonEvent(this, m_eNextState, EventIdentifier);
                }
            }
            switch (m_eNextState)
            {
                case CStateObjects.EState.STATE_DISABLED:
                    {
                        break;
                    }
                case CStateObjects.EState.STATE_NORMAL:
                    {
                        break;
                    }
                case CStateObjects.EState.STATE_OVER:
                    {
                        break;
                    }
                case CStateObjects.EState.STATE_PRESSED:
                    {
                        if (m_ButtonGroup && !CheckButton)
                        {
                            m_ButtonGroup.Select(this);
                        }
                        break;
                    }
                case CStateObjects.EState.STATE_ALERT:
                    {
                        break;
                    }
            }
            m_vLastScale = transform.localScale;
            m_fStateTime = 0.0f;
            m_eState = m_eNextState;
            m_eNextState = CStateObjects.EState.STATE_EOL;
        }

        for (CStateObjects.EState eState = CStateObjects.EState.STATE_DISABLED; eState < CStateObjects.EState.STATE_EOL; eState++)
        {
            if (m_StateObjects[eState] != null)
            {
                CGuiElement GuiElement = m_StateObjects[eState].GetComponent<CGuiElement>();
                if (GuiElement)
                {
                    GuiElement.RenderActive = false;
                }
            }
        }
        if (!m_bSelected)
        {
            if (m_SelectedObj)
            {
                CGuiElement GuiElement = m_SelectedObj.GetComponent<CGuiElement>();
                if (GuiElement)
                {
                    GuiElement.RenderActive = false;
                }
            }
            for (CStateObjects.EState eState = CStateObjects.EState.STATE_DISABLED; eState < CStateObjects.EState.STATE_EOL; eState++)
            {
                if (m_StateObjects[eState] != null && m_eState == eState)
                {
                    CGuiElement GuiElement = m_StateObjects[eState].GetComponent<CGuiElement>();
                    if (GuiElement)
                    {
                        GuiElement.RenderActive = true;
                    }
                }
            }
        }
        else
        {
            if (m_SelectedObj)
            {
                CGuiElement GuiElement = m_SelectedObj.GetComponent<CGuiElement>();
                if (GuiElement)
                {
                    GuiElement.RenderActive = true;
                }
            }
            else if (m_StateObjects[CStateObjects.EState.STATE_PRESSED])
            {
                CGuiElement GuiElement = m_StateObjects[CStateObjects.EState.STATE_PRESSED].GetComponent<CGuiElement>();
                if (GuiElement)
                {
                    GuiElement.RenderActive = true;
                }
            }
        }

        if (CGuiManager.Instance != null)
        {
            CGuiManager.Instance.SetAnyButtonPressed(m_eState);
            if (m_bMouseOver)
            {
                CGuiManager.Instance.SetAnyButtonOver(true);
            }
        }

        m_bMouseOver = false;

        if (m_bLocked)
        {
            m_bLocked = Input.GetButton("Fire1");
        }

        SwipeUpdate();
    }

    public bool GetMouseOver()
    {
        return m_bMouseOver;
    }

    public object UserData
    {
        get { return m_UserData; }
        set { m_UserData = value; }
    }

    private void UpdateScaling()
    {
        if (m_eState >= 0 && m_eState < CStateObjects.EState.STATE_EOL)
        {
            Vector3[] vTmp = m_bUseDefaultScales ? s_vStateScales : m_vStateScales;

            Vector3 vDest;
            if (!m_bSelected)
            {
                vDest = vTmp[(int)m_eState];
            }
            else
            {
                vDest = vTmp[4];
            }
            m_fStateTime = Mathf.Clamp(m_fStateTime, 0.0f, 1.0f);
            vDest = Vector3.Lerp(m_vLastScale, vDest, m_fStateTime);
            m_fStateTime += CUtils.DeltaTimeUnaffected * 10.0f;
            transform.localScale = vDest;
        }
    }

    public string SfxPress
    {
        get { return m_SfxPress; }
        set { m_SfxPress = value; }
    }

    public bool CheckButton
    {
        get { return m_bCheckButton; }
        set { m_bCheckButton = value; }
    }

    public static string SfxPressDefault
    {
        get { return s_SfxPressDefault; }
        set { s_SfxPressDefault = value; }
    }

    public CStateObjects.EState NextState
    {
        get { return m_eNextState; }
        set { m_eNextState = value; }
    }

    public string EventIdentifier
    {
        get { return m_EventIdentifier; }
        set { m_EventIdentifier = value; }
    }

    public UnityEngine.GameObject SelectedObject
    {
        get { return m_SelectedObj; }
        set { m_SelectedObj = value; }
    }

    public bool Selected
    {
        get { return m_bSelected; }
        set 
        {
            m_bSelected = value;
            if (m_GroupCallback != null)
            {
                m_GroupCallback.OnSelection(this, m_bSelected);
            }
        }
    }

    public float Priority
    {
        get { return m_Priority; }
        set { m_Priority = value; }
    }
    
    public static float HighestPriority
    {
        get { return s_Priority; }
        set { s_Priority = value; }
    }

    public static CGuiButton HighestPriorityButton
    {
        get { return s_HighestPriorityButton; }
        set { s_HighestPriorityButton = value; }
    }

    public static bool BlockedByOtherButtons
    {
        get { return s_bBlockedByOtherButtons; }
        set { s_bBlockedByOtherButtons = value; }
    }


}

#endif
