/*
 * Gathers pointer input from real touches, a mouse-driven touch emulation or a plain mouse and
 * keyboard, and turns it into click flags, zoom, rotation, scrolling and typed text.
 * OnUpdateManager drives it: it saves the previous touch count, refreshes the touch slots, runs
 * the gesture handlers unless a GUI button is hovered or pressed, then derives the click flags and
 * text input. Zoom, rotation and scrolling hold each other off through the shared activation
 * flags, and clicks can be made to give way to them. A static instance and a static click-delay
 * counter let other code query input without holding a reference.
 */
using System;
using UnityEngine;

public class CInputManager : CDralaviaManagerBase {
  private static CInputManager s_Instance;
  /// <summary>
  /// A value of -1 turns delay handling off, 0 means clicks are valid, and a positive value counts
  /// down once per OnLateUpdateManager call.
  /// </summary>
  private static int s_ClickDelay;
  
  private int m_touchCount;
  private int m_lastTouchCount;
  
  /// <summary>
  /// Fixed pool of ten touch slots; real and emulated touches are both copied in here, and GetTouch
  /// indexes it directly.
  /// </summary>
  private SInputTouch[] m_touches = new SInputTouch[10];
  /// <summary>
  /// Index of the newest emulated multi-touch slot, with -1 meaning no Alt-held emulated touches
  /// exist.
  /// </summary>
  private int m_debugTouchCurIdx = -1;
  private bool m_DebugTouchEnabled;
  private Vector2 m_debugTouchMousePosition;
  private Vector2 m_debugTouchLastMousePosition;

  private bool m_bInputClickDown;
  private bool m_bInputClick;
  private bool m_bInputClickUp;
  private bool m_bForceClick;
  private bool m_bBackPressed;

  private bool m_bExclusiveClickOrScrolling;

  private bool m_bEnableZoom;
  private float m_currentZoom;
  private float m_currentZoomButton;
  private Vector2 prevTouchVec;
  private Vector2 currentTouchVec;
  private bool m_bActivatedZoom;
  private Vector2 m_zoomPoint;

  private bool m_bEnableRotate;
  private bool m_bActivatedRotate;
  private float m_currentRotate;
  private float m_currentRotateButton;
  private Vector2 m_rotatePoint;

  private bool m_bEnableScrolling;
  /// <summary>
  /// Public and writable, unlike the other gesture flags, so code outside this class can also
  /// change it.
  /// </summary>
  public bool bActivatedScrolling;
  private Vector2 m_deltaPosition;
  private Vector2 m_deltaPositionFull;

  private CGuiElement m_ScrollGuiElement;

  private Vector2 preMousePosition;
  private Vector2 startMousePosition;
  private Vector2 currentMousePosition;

  public bool bActivatedAcceleration;
  private Vector2 m_deltaAcceleration;

  private static TouchScreenKeyboard s_Keyboard;
  private string m_sKeyBoardText;

  #region Data
  public static bool IsValidClick {
    get { return s_ClickDelay <= 0; }
  }

  /// <summary>
  /// Starts a delay of four late updates, for example 4, 3, 2, 1, 0, after which IsValidClick is
  /// true again. Does nothing while handling is off at -1.
  /// </summary>
  public static void EnableClickDelay() {
    if (ActivateClickDelayHandling) {
      s_ClickDelay = 4;
    }
  }

  /// <summary>
  /// Reports true unless the counter is -1. Setting true resets any running delay to 0, so a
  /// pending delay is dropped.
  /// </summary>
  public static bool ActivateClickDelayHandling {
    get { return s_ClickDelay >= 0; }
    set {
      if (value) {
        s_ClickDelay = 0;
      }
      else {
        s_ClickDelay = -1;
      }
    }
  }
  #endregion
  
  #region Managment
  
  protected override void OnLateUpdateManager() {
    base.OnLateUpdateManager();
    
    // Clamping at zero keeps the counter from falling to -1, because -1 would read as delay
    // handling being switched off.
    if (s_ClickDelay > 0) {
      --s_ClickDelay;

      if (s_ClickDelay <= 0) {
        s_ClickDelay = 0;
      }
    }
  }

  public Vector2 PreMousePosition {
    get {
      return preMousePosition;
    }
  }

  public Vector2 StartMousePosition {
    get {
      return startMousePosition;
    }
  }

  public static CInputManager Instance {
    get {
      return s_Instance;
    }
  }

  public bool DebugTouchEnabled {
    get { return false; }
    set { m_DebugTouchEnabled = value; }
  }

  public bool TouchSupported {
    // Uses the stored debug flag rather than the DebugTouchEnabled property, so this value and the
    // property's getter can differ.
    get { return m_DebugTouchEnabled || Input.touchSupported; }
  }

  public bool KeyboardDone {
    get { return null != s_Keyboard && s_Keyboard.done; }
  }
  public bool EnableZoom {
    get { return m_bEnableZoom; }
    set {
      // Turning zoom off clears the activation flag at once, so ActivatedZoom reads false before
      // the next update.
      m_bEnableZoom = value;
      if(!m_bEnableZoom) {
        m_bActivatedZoom = false;
      }
    }
  }
  
  public bool EnableRotate {
    get { return m_bEnableRotate; }
    set {
      m_bEnableRotate = value;
      if (!m_bEnableRotate) {
        m_bActivatedRotate = false;
      }
    }
  }
  
  public bool EnableScrolling {
    get { return m_bEnableScrolling; }
    set {
      // Deltas are cleared on every set. On disable, the positions are cleared too, and a zero
      // start position makes Scrolling treat the next held press as a fresh start.
      m_deltaPositionFull = new Vector2(0.0f, 0.0f);
      m_deltaPosition = new Vector2(0.0f, 0.0f);
      m_bEnableScrolling = value;
      
      if (!m_bEnableScrolling) {
        preMousePosition = new Vector2(0.0f, 0.0f);
        startMousePosition = new Vector2(0.0f, 0.0f);
        currentMousePosition = new Vector2(0.0f, 0.0f);
        bActivatedScrolling = false;
      }
    }
  }
  
  public bool ExclusiveClickOrScrolling {
    get { return m_bExclusiveClickOrScrolling; }
    set { m_bExclusiveClickOrScrolling = value; }
  }

  public bool ForceClick {
    get { return m_bForceClick; }
    set { m_bForceClick = value; }
  }

  public CGuiElement ScrollGuiElement {
    set { m_ScrollGuiElement = value; }
    get { return m_ScrollGuiElement; }
  }

  public bool InputClickDown {
    get { return m_bInputClickDown; }
  }

  public bool InputClick {
    get { return m_bInputClick; }
  }

  public bool InputClickUp {
    get { return m_bInputClickUp; }
  }

  public Vector3 InputClickPosition {
    get { return Input.mousePosition; }
  }

  /// <summary>
  /// A recorded Escape release is consumed by the first caller, so it reports true only once.
  /// Otherwise the key is queried directly. Returns false when no instance is registered.
  /// </summary>
  public static bool IsBackKeyReleased() {
    if (null != s_Instance) {
      if (s_Instance.m_bBackPressed) {
        s_Instance.m_bBackPressed = false;
        return true;
      }

      return Input.GetKeyUp(KeyCode.Escape);
    }
    
    return false;
  }
  
  public bool ActivatedZoom {
    get { return m_bActivatedZoom; }
  }

  public float CurrentZoom {
    get { return m_currentZoom; }
  }
  
  public Vector2 ZoomPoint {
    get { return m_zoomPoint; }
  }

  public bool ActivatedRotate {
    get { return m_bActivatedRotate; }
  }
  
  public float CurrentRotate {
    get { return m_currentRotate; }
  }

  public bool ActivatedScrolling {
    get { return bActivatedScrolling; }
  }
  
  public Vector2 CurrentScrollDeltaPosition {
    get { return m_deltaPosition; }
  }
  
  public Vector2 ScrollDeltaPosition {
    get { return m_deltaPositionFull; }
  }

  public bool ActivatedParallaxEffect {
    get { return bActivatedAcceleration; }
  }
  
  public Vector2 CurrentAcceleration {
    get { return m_deltaAcceleration; }
  }

  public string KeyboardText {
    get {
      if (DebugTouchEnabled) {
        return m_sKeyBoardText;
      }
      
      if (null != s_Keyboard) {
        // The cached text is refreshed only while the keyboard is active and visible, so after it
        // closes the last typed text is still returned.
        if (s_Keyboard.active && TouchScreenKeyboard.visible) {
          m_sKeyBoardText = s_Keyboard.text;
        }
      }
      
      return m_sKeyBoardText;
    }
    set {
      if (null != s_Keyboard) {
        s_Keyboard.text = value;
      }
      
      m_sKeyBoardText = value;
    }
  }
  
  /// <summary>
  /// Resets the gesture state and registers this object as the static Instance. OnRemoveManager
  /// clears it again, and the static getters return false while it is null.
  /// </summary>
  protected override void OnAddManager() {
    m_currentZoom = 0.0f;
    m_currentZoomButton = 0.0f;
    prevTouchVec = Vector2.zero;
    currentTouchVec = Vector2.zero;
    
    m_bActivatedZoom = false;
    bActivatedScrolling = false;
    
    m_deltaPosition = new Vector2(0.0f, 0.0f);
    m_deltaPositionFull = new Vector2(0.0f, 0.0f);
    
    preMousePosition = new Vector2(0.0f, 0.0f);
    startMousePosition = new Vector2(0.0f, 0.0f);
    currentMousePosition = new Vector2(0.0f, 0.0f);

    m_sKeyBoardText = string.Empty;
    s_Instance = this;
  }

  protected override void OnRemoveManager() {
    s_Instance = null;
  }

  public SInputTouch GetTouch(int _idx) {
    return m_touches[_idx];
  }

  public int GetTouchCount() {
    return m_touchCount;
  }

  /// <summary>
  /// Emulates touches with the mouse. While LeftAlt is held, each left press adds a touch in the
  /// next slot and the earlier slots turn Stationary. For example, two presses give index 1 and
  /// count 2. Releasing Alt drops all of them. Without Alt, the mouse drives a single touch in slot
  /// 0.
  /// </summary>
  private void UpdateDebugTouchInput() {
    const KeyCode DEBUG_TOUCH_KEY = KeyCode.LeftAlt;

    m_debugTouchLastMousePosition = m_debugTouchMousePosition;
    m_debugTouchMousePosition = Input.mousePosition;

    if (Input.GetKey(DEBUG_TOUCH_KEY)) {
      if (m_debugTouchCurIdx > 0) {
        for (int t = 0; t < m_debugTouchCurIdx; ++t) {
          m_touches[t].phase = TouchPhase.Stationary;
        }
      }

      bool bNew = false;

      if (Input.GetMouseButtonDown(0)) {
        // The index wraps modulo the pool size, so an eleventh press reuses slot 0.
        m_debugTouchCurIdx = (m_debugTouchCurIdx + 1) % m_touches.Length;
        bNew = true;

        CDralaviaDebug.Log("Registered debug touch " + m_debugTouchCurIdx);
      }

      if (Input.GetMouseButton(0)) {
        var curTouch = m_touches[m_debugTouchCurIdx];

        // A fingerId of -1 sets emulated touches apart from hardware ones.
        curTouch.fingerId = -1;
        curTouch.position = m_debugTouchMousePosition;
        curTouch.deltaPosition = curTouch.position - m_debugTouchLastMousePosition;

        if (bNew) {
          curTouch.phase = TouchPhase.Began;
        }
        else {
          if (Mathf.Approximately(curTouch.deltaPosition.magnitude, 0.0f)) {
            curTouch.phase = TouchPhase.Stationary;
          }
          else {
            curTouch.phase = TouchPhase.Moved;
          }
        }

        m_touches[m_debugTouchCurIdx] = curTouch;
        
        CDralaviaDebug.Log("Updated debug touch " + m_debugTouchCurIdx + ": " + m_touches[m_debugTouchCurIdx].ToString());
      }
      else if (Input.GetMouseButtonUp(0)) {
        var curTouch = m_touches[m_debugTouchCurIdx];
        curTouch.phase = TouchPhase.Ended;
        m_touches[m_debugTouchCurIdx] = curTouch;

        CDralaviaDebug.Log("Ended debug touch " + m_debugTouchCurIdx);
      }

      m_touchCount = 1 + m_debugTouchCurIdx;
    }
    else if (Input.GetKeyUp(DEBUG_TOUCH_KEY)) {
      if (m_debugTouchCurIdx > -1) {
        m_debugTouchCurIdx = -1;
        m_touchCount = 0;

        CDralaviaDebug.Log("Released all debug touches");
      }
    }
    else if (Input.GetMouseButtonDown(0)) {
      var curTouch = new SInputTouch();
      curTouch.position = m_debugTouchMousePosition;
      curTouch.tapCount = 1;
      curTouch.phase = TouchPhase.Began;
      curTouch.fingerId = -1;
      
      m_touches[0] = curTouch;
      m_touchCount = 1;
    }
    else if (Input.GetMouseButton(0)) {
      var curTouch = m_touches[0];
      curTouch.position = m_debugTouchMousePosition;
      curTouch.deltaPosition = m_debugTouchMousePosition - m_debugTouchLastMousePosition;

      if (Mathf.Approximately(curTouch.deltaPosition.magnitude, 0.0f)) {
        curTouch.phase = TouchPhase.Stationary;
      }
      else {
        curTouch.phase = TouchPhase.Moved;
      }

      m_touchCount = 1;
      m_touches[0] = curTouch;
    }
    else if (Input.GetMouseButtonUp(0)) {
      var curTouch = m_touches[0];
      curTouch.phase = TouchPhase.Ended;
      m_touchCount = 1;
      m_touches[0] = curTouch;
    }
    else {
      m_touchCount = 0;
    }
  }

  private void UpdateTouchInput() {
    // Hardware reports beyond ten touches are cut to the pool size, so GetTouch never goes past
    // the array.
    m_touchCount = Math.Min(Input.touchCount, m_touches.Length);
    
    for (int iTouch = 0; iTouch < m_touchCount; ++iTouch) {
      m_touches[iTouch].CopyFrom(Input.GetTouch(iTouch));
    }
  }

  protected override void OnUpdateManager(float aTimeElapsed) {
    // Saved before the slots are refreshed, so Scrolling can tell when a single touch has just
    // appeared.
    m_lastTouchCount = GetTouchCount();

    if(Input.touchSupported) {
      UpdateTouchInput();
    }
    else if(DebugTouchEnabled) {
      UpdateDebugTouchInput();
    }

    // While a GUI button is hovered or pressed, the gesture handlers are skipped entirely, and
    // their flags keep the values they had in the previous update.
    bool anyButtonTouched = null != CGuiManager.Instance && (CGuiManager.Instance.IsAnyButtonOver() || CGuiManager.Instance.IsAnyButtonPressed());
    
    if(!anyButtonTouched) {
      if(m_bEnableZoom) {
        // An active scroll blocks zoom and rotation, and the check below lets scrolling run only
        // when neither of them is active.
        if(!bActivatedScrolling) {
          Zoom();
        }
      }
      else {
        m_bActivatedZoom = false;
      }
      
      if(m_bEnableRotate) {
        if(!bActivatedScrolling) {
          Rotate();
        }
      }
      else {
        m_bActivatedRotate = false;
      }
      
      // ForceClick also shuts scrolling off, so a forced click never turns into a drag.
      if(m_bEnableScrolling && !m_bForceClick) {
        if(!m_bActivatedZoom && !m_bActivatedRotate) {
          Scrolling();
        }
      }
      else {
        bActivatedScrolling = false;
      }
    }
    
    // When ExclusiveClickOrScrolling is set, clicks are suppressed during any active gesture
    // unless ForceClick overrides this. A hovered or pressed GUI button always suppresses them.
    bool bClickEnabled = !ExclusiveClickOrScrolling || m_bForceClick || (!m_bActivatedZoom && !m_bActivatedRotate && !bActivatedScrolling);
    bClickEnabled = bClickEnabled && !anyButtonTouched;

    if(TouchSupported) {
      int touchCount = GetTouchCount();

      if(bClickEnabled && (1 == touchCount) && TouchPhase.Began == GetTouch(0).phase) {
        m_bInputClickDown = true;
      }
      else {
        m_bInputClickDown = false;	
      }

      // Unity orders TouchPhase as Began, Moved, Stationary, Ended, Canceled, so this test holds
      // for a touch still down and the next one holds for an Ended or Canceled touch. All three
      // flags need exactly one touch.
      if(bClickEnabled && (1 == touchCount) && (int)TouchPhase.Ended > (int)GetTouch(0).phase) {
        m_bInputClick = true;
      }
      else {
        m_bInputClick = false;	
      }

      if(bClickEnabled && (1 == touchCount) && (int)TouchPhase.Ended <= (int)GetTouch(0).phase) {
        m_bInputClickUp = true;
      }
      else {
        m_bInputClickUp = false;	
      }
    }
    else {
      if(bClickEnabled && Input.GetButtonDown("Fire1")) {
        m_bInputClickDown = true;
      }
      else {
        m_bInputClickDown = false;	
      }

      if(bClickEnabled && Input.GetButton("Fire1")) {
        m_bInputClick = true;
      }
      else {
        m_bInputClick = false;
      }

      if(bClickEnabled && Input.GetButtonUp("Fire1")) {
        m_bInputClickUp = true;
      }
      else {
        m_bInputClickUp = false;
      }

      // The Escape release is recorded only on this non-touch path, for IsBackKeyReleased to
      // consume.
      m_bBackPressed = Input.GetKeyUp(KeyCode.Escape);
    }

    if (!TouchSupported || DebugTouchEnabled) {
      TextInput();
    }
  }

  /// <summary>
  /// Maps the mouse position to coordinates centred on the screen. On a 800 by 600 screen, (400,
  /// 300) gives (0, 0) and (800, 600) gives (0.5, 0.5).
  /// </summary>
  public Vector2 GetInputPosition() {
    Vector2 result = Vector2.zero;
    result.x = Input.mousePosition.x / Screen.width - 0.5f;
    result.y = Input.mousePosition.y / Screen.height - 0.5f;

    return result;
  }
  #endregion

  #region Zoom
  /// <summary>
  /// A queued button step takes priority over pinch or wheel input. The zoom point is cleared
  /// whenever zoom ends, so the next pinch picks a new focus.
  /// </summary>
  private void Zoom() {
    if(m_currentZoomButton != 0.0f) {
      ProcessStepZoom();
    }
    else if(TouchSupported) {
      ProcessTouchZoom();
    }
    else {
      ProcessMouseZoom();
    }

    if(!m_bActivatedZoom) {
      m_zoomPoint = Vector2.zero;
    }
  }

  /// <summary>
  /// Queues a step of plus or minus 10, which is applied on the next update that runs Zoom.
  /// Requests made while zooming is active or disabled are ignored.
  /// </summary>
  public void Zoom(bool bIn) {
    if(ActivatedZoom || !EnableZoom) { return; }
    if(bIn) {
      m_currentZoomButton = 10.0f;
    }
    else {
      m_currentZoomButton = -10.0f;
    }
  }

  private void ProcessStepZoom() {
    m_currentZoom = m_currentZoomButton;
    m_currentZoomButton = 0.0f;
    m_bActivatedZoom = true;
    m_zoomPoint = CUnityUtils.GetMousePosInWorldspace();
  }

  private void ProcessTouchZoom() {
    if(GetTouchCount() == 2) {
      m_bActivatedZoom = true;
      // These are the vectors between the two fingers now and one frame earlier, where the earlier
      // positions are found by subtracting each finger's delta.
      currentTouchVec = (CUnityUtils.GetTouchPosNormalized(0)-CUnityUtils.GetTouchPosNormalized(1));
      prevTouchVec = (CUnityUtils.GetTouchPosNormalized(0)-CUnityUtils.GetTouchDeltaNormalized(0))-(CUnityUtils.GetTouchPosNormalized(1)-CUnityUtils.GetTouchDeltaNormalized(1));
      // The change in finger distance is scaled by 1000. A spread growing from 0.30 to 0.31 gives
      // 10, which matches one button step.
      m_currentZoom = (currentTouchVec.magnitude - prevTouchVec.magnitude)*1000.0f + m_currentZoomButton;
      m_currentZoomButton = 0.0f;

      if(!Mathf.Approximately(m_currentZoom, 0.0f)) {
        m_bActivatedZoom = true;

        // The focus is fixed at the first moving frame of a pinch and kept until zoom ends and
        // Zoom resets it to zero.
        if(m_zoomPoint == Vector2.zero) {
          m_zoomPoint = CUnityUtils.GetInputPosInWorldspace(CalcFocusTouchPoint(GetTouch(0).position, GetTouch(1).position));
        }
      }
      else {
        m_bActivatedZoom = false;
      }
    }
    else {
      m_bActivatedZoom = false;
    }
  }

  private void ProcessMouseZoom() {
    // For example, a wheel axis value of 0.1 gives a zoom of 10.
    m_currentZoom = Input.GetAxis("Mouse ScrollWheel")*100.0f;
    m_currentZoom += m_currentZoomButton;
    m_currentZoomButton = 0.0f;

    if(!Mathf.Approximately(m_currentZoom, 0.0f)) {
      m_bActivatedZoom = true;
      m_zoomPoint = CUnityUtils.GetMousePosInWorldspace();
    }
    else {
      m_bActivatedZoom = false;
    }
  }

  /// <summary>
  /// Returns the midpoint of the two touches. For (0, 0) and (10, 0) it gives (5, 0).
  /// </summary>
  private Vector2 CalcFocusTouchPoint(Vector2 _touch1, Vector2 _touch2) {
    Vector2 diff = _touch2 - _touch1;
    return _touch1 + diff.magnitude * 0.5f * diff.normalized;
  }
  #endregion

  #region Rotate
  private void Rotate() {
    if(m_currentRotateButton != 0.0f) {
      ProcessStepRotate();
    }
    else if(TouchSupported) {
      ProcessTouchRotate();
    }
    else {
      ProcessMouseRotate();
    }

    if(!m_bActivatedRotate) {
      m_rotatePoint = Vector2.zero;
    }
  }
  
  /// <summary>
  /// Queues a rotation step, with left as +10 and right as -10. Requests are ignored while rotation
  /// is active or disabled.
  /// </summary>
  public void StepRotate(bool bLeft) {
    if(ActivatedRotate || !EnableRotate) { return; }
    if(bLeft) {
      m_currentRotateButton = 10.0f;
    }
    else {
      m_currentRotateButton = -10.0f;
    }
  }

  private void ProcessStepRotate() {
    m_currentRotate = m_currentRotateButton;
    m_currentRotateButton = 0.0f;
    m_bActivatedRotate = true;
    m_rotatePoint = CUnityUtils.GetMousePosInWorldspace();
  }

  private void ProcessTouchRotate() {
    if(2 == GetTouchCount()) {
      m_bActivatedRotate = true;
      currentTouchVec = (CUnityUtils.GetTouchPosNormalized(0)-CUnityUtils.GetTouchPosNormalized(1));
      prevTouchVec = (CUnityUtils.GetTouchPosNormalized(0)-CUnityUtils.GetTouchDeltaNormalized(0))-(CUnityUtils.GetTouchPosNormalized(1)-CUnityUtils.GetTouchDeltaNormalized(1));
      // The signed angle between the two finger vectors, in degrees, is scaled by -25000/180. For
      // example, 0.9 degrees gives -125.
      m_currentRotate = CUnityUtils.AngleSigned(currentTouchVec, prevTouchVec) / 180.0f * (-25000.0f) + m_currentRotateButton;
      m_currentRotateButton = 0.0f;

      if(!Mathf.Approximately(m_currentRotate, 0.0f)) {
        m_bActivatedRotate = true;

        if(m_rotatePoint == Vector2.zero) {
          m_rotatePoint = CUnityUtils.GetInputPosInWorldspace(CalcFocusTouchPoint(GetTouch(0).position, GetTouch(1).position));
        }
      }
      else {
        m_bActivatedRotate = false;
      }
    }
    else {
      m_bActivatedRotate = false;
    }
  }

  private void ProcessMouseRotate() {
    // Mouse rotation needs LeftAlt together with the left button, the same combination the touch
    // emulation uses.
    if(Input.GetMouseButton(0) && Input.GetKey(KeyCode.LeftAlt))
    {
      m_currentRotate = Input.GetAxis("Mouse X")*100.0f;
      m_currentRotate += m_currentRotateButton;
      m_currentRotateButton = 0.0f;
      m_bActivatedRotate = true;
      m_rotatePoint = CUnityUtils.GetMousePosInWorldspace(); 
    }
    else {
      m_bActivatedRotate = false;
    }
  }
  #endregion

  #region Scrolling
  /// <summary>
  /// A drag starts on the first frame of a single touch or press, or while a press is held with a
  /// zero start position. When a ScrollGuiElement is set, it starts only inside that element. Each
  /// frame then gives the delta since the last frame and the delta since the start.
  /// </summary>
  private void Scrolling() {
    if(!m_bEnableScrolling) { return; }

    bool bFirst = false;
    bool bScrolling = false;
    bool bScrollEnd = false;
    Vector3 currentPos = new Vector3();

    if(TouchSupported) {
      int touchCount = GetTouchCount();
      
      if(1 == touchCount) {
        currentPos = CUnityUtils.GetTouchPosNormalized(0);
        bScrolling = true;
        
        // A single touch that follows a frame with a different touch count counts as a new drag,
        // for example when lifting one finger of a pinch.
        if(m_lastTouchCount != 1) {
          bFirst = true;
        }
      }
      else {
        bScrollEnd = true;
      }
    }
    else {
      currentPos = CUnityUtils.GetMousePosNormalized();
      bFirst = Input.GetButtonDown("Fire1");
      bScrolling = Input.GetButton("Fire1");
      bScrollEnd = Input.GetButtonUp("Fire1");
    }
    
    if(bFirst || (bScrolling && startMousePosition == Vector2.zero)) {
      if( m_ScrollGuiElement == null || CheckScrollAreaContainedInputPosition() ) {
        startMousePosition = currentPos;
        preMousePosition = startMousePosition;
        bActivatedScrolling = true;
      }
    }
    
    if(bScrolling) {
      currentMousePosition = currentPos;
      m_deltaPosition = (currentMousePosition - preMousePosition) * 1.0f;
      m_deltaPositionFull = (currentMousePosition - startMousePosition) * 1.0f;
      preMousePosition = currentMousePosition;
    }
    else if(bScrollEnd) {
      bActivatedScrolling = false;
      preMousePosition = new Vector2(0.0f, 0.0f);
      currentMousePosition = new Vector2(0.0f, 0.0f);
      m_deltaPosition = new Vector2(0.0f, 0.0f);
    }
  }

  public void SetScrollAreaVisible(bool _visible) {
    // RenderActive is written only when it differs from the requested value.
    if(m_ScrollGuiElement != null && m_ScrollGuiElement.RenderActive != _visible) {
      m_ScrollGuiElement.RenderActive = _visible;
    }
  }

  private bool CheckScrollAreaContainedInputPosition() {
    return CheckScrollAreaContainedInputPosition(GetInputPosition());
  }

  /// <summary>
  /// Hit-tests the raw mouse position against the scroll element and its children, and accepts any
  /// position when no element is set.
  /// </summary>
  private bool CheckScrollAreaContainedInputPosition(Vector2 _inputPosition) {
    if( m_ScrollGuiElement != null) {
      if( m_ScrollGuiElement.HitTestSelfAndChilds(Input.mousePosition) ) {
        return true;
      }
    }
    else {
      return true;
    }
    
    return false;
  }
  #endregion

  #region Acceleration
  private void Acceleration() {
    // Only a y tilt beyond plus or minus 0.1 is used, and it is mapped with its sign flipped onto
    // x. For example, y = 0.5 gives x = -0.5 times the global factor, while y = 0.05 gives zero
    // and clears the flag.
    if(Input.acceleration.x != 0.0f || Input.acceleration.y != 0.0f) {
      Vector2 deltaPos = Vector2.zero;
      if(Input.acceleration.y > 0.1f || Input.acceleration.y < -0.1f) {
        deltaPos.x = -Input.acceleration.y;
      }

      if(deltaPos.x != 0.0f || deltaPos.y != 0.0f) {
        m_deltaAcceleration = deltaPos*CGameGlobals.InputAccelerationScrollCalcFaktor;
        bActivatedAcceleration = true;
      }
      else {
        m_deltaAcceleration = new Vector2(0.0f, 0.0f);
        bActivatedAcceleration = false;
      }
    } 
    else {
      m_deltaAcceleration = new Vector2(0.0f, 0.0f);
      bActivatedAcceleration = false;
    }
  }
  #endregion

  /// <summary>
  /// Applies this frame's typed characters to the cached text. A backspace removes the last
  /// character, stopping at empty, and carriage returns and newlines are dropped.
  /// </summary>
  private void TextInput() {
    string strInput = Input.inputString;
    for(int i = 0; i < strInput.Length; ++i) {
      char c = strInput[i];

      if (c == "\b"[0]) {
        if (m_sKeyBoardText.Length != 0) {
          m_sKeyBoardText = m_sKeyBoardText.Substring(0, m_sKeyBoardText.Length - 1);
        }
      }
      else if ((c == "\n"[0]) || (c == "\r"[0])) {
        // ignore
      }
      else {
        m_sKeyBoardText += c.ToString();
      }
    }
  }

  public void CloseKeyboard() {
    if (null != s_Keyboard) {
      s_Keyboard.active = false;
    }
  }

  public void StartTextFieldModification(CTextFieldModificationParams _params) {
    // A null text is replaced with empty and a warning is logged, so the cached text never becomes
    // null here.
    if(_params.text == null) {
      _params.text = string.Empty;
      CDralaviaDebug.LogWarning("Text must not be null!");
    }
    
    // In debug mode no on-screen keyboard opens, and only the cached text is seeded for TextInput
    // to edit.
    if (!DebugTouchEnabled) {
      s_Keyboard = TouchScreenKeyboard.Open(
        _params.text,
        _params.keyboardType,
        _params.autocorrection,
        _params.multiline,
        _params.secure,
        _params.alert,
        _params.textPlaceholder
        );
    }
    
    m_sKeyBoardText = _params.text;
  }

  public void StartTextFieldModification(string _text) {
    if (!DebugTouchEnabled) {
      s_Keyboard = TouchScreenKeyboard.Open(
        _text,
        TouchScreenKeyboardType.NamePhonePad
        );
    }
    
    m_sKeyBoardText = _text;
  }

  public void StartTextFieldModification(string _text, TouchScreenKeyboardType _Type, bool _Secure, bool _AutoCorrection) {
    if (!DebugTouchEnabled) {
      s_Keyboard = TouchScreenKeyboard.Open(
        _text,
        _Type,
        false, false, _Secure
        );
    }
    
    m_sKeyBoardText = _text;
  }

  public void ChangeTextFieldModification(string _text) {
    if (!DebugTouchEnabled) {
      if (null != s_Keyboard) {
        s_Keyboard.text = _text;
        // Reopens a keyboard that was closed, so changing the text also brings it back.
        if(!s_Keyboard.active) {
          s_Keyboard.active = true;
        }
      }
    }
    m_sKeyBoardText = _text;
  }

  public bool CheckGameObjectClicked(GameObject _object) {
    return CheckGameObjectClicked(_object, CCamera.MainCamera);
  }

  /// <summary>
  /// With touch, returns true if any touch in its Began phase with a tap count of 1 hits the object
  /// or one of the colliders found on it or its children. With a mouse, returns true on the frame
  /// Fire1 goes down over it.
  /// </summary>
  public bool CheckGameObjectClicked(GameObject _object, Camera _camera) {
    if(TouchSupported) {
      int touchCount = GetTouchCount();
      for(int i = 0; i<touchCount; ++i) {
        SInputTouch input = GetTouch(i);
        bool result = CUnityUtils.HitTest(_object.transform, input.position, _camera);
        
        Collider[] childDummies = _object.GetComponentsInChildren<Collider>();
        if(!result) {
          for(int j = 0; j<childDummies.Length; ++j) {
            result = CUnityUtils.HitTest(childDummies[j].transform, input.position, _camera);
            if(result) { break; }
          }
        }
        
        if(result && TouchPhase.Began == input.phase && 1 == input.tapCount) {
          return true;
        }
      }
    }
    else {
      bool result = CUnityUtils.HitTest(_object.transform, Input.mousePosition, _camera);
      
      Collider[] childDummies = _object.GetComponentsInChildren<Collider>();
      if(!result) {
        for(int j = 0; j<childDummies.Length; ++j) {
          result = CUnityUtils.HitTest(childDummies[j].transform, Input.mousePosition, _camera);
          if(result) { break; }
        }
      }
      
      if(result && Input.GetButtonDown("Fire1")) {
        return true;
      }
      
    }
    
    return false;
  }
}
