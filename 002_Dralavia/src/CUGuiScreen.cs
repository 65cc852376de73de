/*
 * Attaches a uGUI canvas screen to a matching CLogicUGui held by CLogicManager, and forwards
 * clicks and event-trigger events from its Selectable children to that logic. In Start, the screen
 * picks a logic whose Scene equals m_SceneName and which holds no screen of that name yet. Failing
 * that, it falls back to GetLogicBySceneName; the name "#NONE#" skips registration entirely.
 * RegisterToLogic derives the canvas sorting order from the logic's stack position, adds the
 * screen to the logic and makes the logic the callback receiver. Only after that are the listeners
 * wired, each gated by m_EventFlags and CUGuiEventHandlers.IsEventAllowed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[ExecuteInEditMode]
public class CUGuiScreen : CGuiCallbackReceiver {
    [SerializeField]
    EUGuiEvents m_EventFlags;
    [SerializeField]
    string m_SceneName;
    [SerializeField]
    int m_iLocaIdRangeBegin;
    [SerializeField]
    int m_iLocaIdRangeEnd = 1000;
    [SerializeField]
    bool m_AutoSortOrdered = true;
    [SerializeField]
    int m_AutoSortOffset = 0;
    [SerializeField]
    float m_SmallScreenAdjustFactor = 1.0f;

    /// <summary>
    /// Computed in RegisterToLogic and read by ApplySortOrder, so it only holds a meaningful value
    /// after registration.
    /// </summary>
    int m_AutoSortOrder = 0;
    /// <summary>
    /// Cached on first use by WorldToCanvas.
    /// </summary>
    RectTransform m_CanvasRect;
    Canvas m_Canvas = null;

    /// <summary>
    /// Lets Start skip the logic search when RegisterToLogic was already called on this screen by
    /// other code.
    /// </summary>
    bool m_bIsRegistered = false;

    CLogicUGui m_ParentLogic = null;

    void OnLevelWasLoaded(int aLevel) {
    }

    // Use this for initialization
    void Awake () {
    }

    void Start()
    {
		CDralaviaDebug.Assert(!string.IsNullOrEmpty (m_SceneName), "SceneName must have been set!");
        m_Canvas = GetComponent<Canvas>();

		if(!m_bIsRegistered) {
			CLogicManager logicManager = CLogicManager.Instance;
			CLogicUGui logicUGui = null;
			if( logicManager != null ) {
				if(m_SceneName != "#NONE#") {
					List<CLogicUGui> lis = logicManager.GetLogics<CLogicUGui>();
					foreach(CLogicUGui logicCand in lis) {
						if(logicCand.Scene == m_SceneName) {
							bool alreadyHasGui = false;
							// A candidate that already owns a screen with this scene name is
							// skipped, so several logics for the same scene each receive their own
							// screen.
							foreach(CUGuiScreen guiScreenOfCand in logicCand.GuiScreens) {
								if(guiScreenOfCand.m_SceneName == m_SceneName) {
									alreadyHasGui = true;
								}
							}
							if(!alreadyHasGui) {
								logicUGui = logicCand;
								break;
							}
						}
					}
					if(logicUGui == null) {
						// Fallback when every candidate already has a screen; this may return a
						// logic that already owns one.
						logicUGui = logicManager.GetLogicBySceneName<CLogicUGui>(m_SceneName);
					}
					if( logicUGui != null ) {
						RegisterToLogic(logicUGui);
						// Runs after RegisterToLogic so that GuiCallbackReceiver is already set by
						// the time these listeners can fire.
						CUnityUtils.ForEachComponent<Selectable>(gameObject, SetupCallbackReceiver);
					} else {
						// With ExecuteInEditMode, Start also runs in the editor outside play mode,
						// where a missing logic is expected and not logged.
						if(!CDralaviaAppInfo.IsInEditor() || Application.isPlaying) {
							CDralaviaDebug.LogError("Scene " + m_SceneName + " not found.");
						}
					}
				}
			}
		}
    }

    public void RegisterToLogic(CLogicUGui _guiLogic) {
        if(m_AutoSortOrdered) {
            int pos = CLogicManager.Instance.GetLogicStackPosition(_guiLogic);
            // Each stack position reserves ten sorting slots; for example, position 3 with offset
            // 2 gives sortingOrder 32.
            m_AutoSortOrder = pos * 10 + m_AutoSortOffset;
            CUnityUtils.ForEachComponent<Canvas>(this.gameObject, ApplySortOrder);
        }

        _guiLogic.AddScreen(this);
        this.GuiCallbackReceiver = _guiLogic;
        _guiLogic.m_bScreenInit = true;
        m_bIsRegistered = true;
    }

    /// <summary>
    /// Clears the receiver and the registered flag so a later RegisterToLogic call can attach this
    /// screen to a logic again.
    /// </summary>
    public void UnregisterFromLogic() {
        m_ParentLogic = null;
        GuiCallbackReceiver = null;
        m_bIsRegistered = false;
    }

    private void ApplySortOrder(Canvas _Canvas) {
        _Canvas.sortingOrder = m_AutoSortOrder;
    }

    public Vector2 WorldToCanvas(Vector3 _WorldPos, Camera _Cam) {
        // Viewport coordinates run from 0 to 1 starting at the bottom-left of the camera view.
        Vector3 viewportPos = _Cam.WorldToViewportPoint(_WorldPos);
        if(m_CanvasRect == null) {
            m_CanvasRect = m_Canvas.GetComponent<RectTransform>();
        }
        // Shifts the result to the canvas centre; with sizeDelta 800x600, viewport (0.5,0.5) maps
        // to (0,0) and viewport (1,0) maps to (400,-300). Needs m_Canvas, which is set in Start.
        return new Vector2(
            (viewportPos.x * m_CanvasRect.sizeDelta.x) - m_CanvasRect.sizeDelta.x * 0.5f,
            (viewportPos.y * m_CanvasRect.sizeDelta.y) - m_CanvasRect.sizeDelta.y * 0.5f
        );
    }

    public void SetupCallbackReceiver(Selectable _Selectable) {
        Button button = _Selectable as Button;
        Toggle toggle = _Selectable as Toggle;
        if(button != null) {
            // The DisableClick flag suppresses only the click listener; trigger entries for the
            // other flags are still added below.
            if((m_EventFlags & EUGuiEvents.DisableClick) == 0) {
                button.onClick.AddListener( 
                    ()=> { if(CUGuiEventHandlers.IsEventAllowed(EventTriggerType.PointerClick, _Selectable, null)) OnUGuiEvent(EventTriggerType.PointerClick, _Selectable);}
                );
            }
        } else if(toggle != null) {
            if((m_EventFlags & EUGuiEvents.DisableClick) == 0) {
                // Every toggle value change, whether on or off, is reported as a PointerClick.
                toggle.onValueChanged.AddListener(
                    (bool b) => {if(CUGuiEventHandlers.IsEventAllowed(EventTriggerType.PointerClick, _Selectable, null)) OnUGuiEvent(EventTriggerType.PointerClick, _Selectable);}
                );
            }
        }

        // Set Up event triggers
        AddTriggerEvents(_Selectable, m_EventFlags);
    }

    /// <summary>
    /// Each set bit i in the flags adds one entry for EventTriggerType i; for example, bits 0 and 4
    /// add entries for types 0 and 4. Entries are appended, so calling this twice on the same
    /// Selectable adds duplicate listeners.
    /// </summary>
    public void AddTriggerEvents(Selectable _Selectable, EUGuiEvents _EventFlags) {
        if(_EventFlags != 0) {
            EventTrigger eventTrigger = _Selectable.gameObject.GetComponent<EventTrigger>();
            if(eventTrigger == null) {
                eventTrigger = _Selectable.gameObject.AddComponent<EventTrigger>();
            }
            CDralaviaDebug.Assert(eventTrigger != null);
            int enumLen = Enum.GetNames(typeof(EventTriggerType)).Length;
            for(int i = 0; i <= enumLen; ++i) {
                if(((int)_EventFlags & (1 << i)) != 0) {
                    // The entry is declared inside the loop, so each lambda captures its own entry
                    // and reports that entry's eventID.
                    EventTrigger.Entry entry = new EventTrigger.Entry();
                    entry.eventID = (EventTriggerType)i;
                    entry.callback.AddListener( 
                        (BaseEventData eventData) => {if(CUGuiEventHandlers.IsEventAllowed(entry.eventID, eventTrigger, eventData)) OnUGuiEvent(entry.eventID, _Selectable);}
                    ); // workaround stupid closure restrictions
                    if(eventTrigger.triggers == null) {
                        eventTrigger.triggers = new List<EventTrigger.Entry>();
                    }
                    eventTrigger.triggers.Add(entry);
                }
            }
        }
    }

    public void OnEnd() {
    }

    public void OnDisable() {
    }

    public Canvas Canvas
    {
        get { return m_Canvas; }
    }

    public CLogicUGui ParentLogic {
        get {
            return m_ParentLogic;
        }
        set {
            m_ParentLogic = value;
        }
    }

    public string SceneName {
        get {
            return m_SceneName;
        }
        set {
            m_SceneName = value;
        }
    }

    public int LocaIdRangeBegin {
        get {
            return m_iLocaIdRangeBegin;
        }
        set {
            m_iLocaIdRangeBegin = value;
        }
    }

    public int LocaIdRangeEnd {
        get {
            return m_iLocaIdRangeEnd;
        }
        set {
            m_iLocaIdRangeEnd = value;
        }
    }

    public int LocaIdRangeBeginInt {
        get {
            return m_iLocaIdRangeBegin;
        }
        set {
            m_iLocaIdRangeBegin = value;
        }
    }

    public int LocaIdRangeEndInt {
        get {
            return m_iLocaIdRangeEnd;
        }
        set {
            m_iLocaIdRangeEnd = value;
        }
    }

    public EUGuiEvents EventFlags {
        get {
            return m_EventFlags;
        }
        set {
            m_EventFlags = value;
        }
    }

    public bool AutoSortOrdered {
        get{ return m_AutoSortOrdered; }
        set{ m_AutoSortOrdered = value; }
    }

    public int AutoSortOffset {
        get {
            return m_AutoSortOffset;
        }
        set {
            m_AutoSortOffset = value;
        }
    }

    public float SmallScreenAdjustFactor {
        get {
            return m_SmallScreenAdjustFactor;
        }
        set {
            m_SmallScreenAdjustFactor = value;
        }
    }

    public static CUGuiScreen GetScreen(Transform _Transform) {
        if(_Transform != null) {
            // Walks up from the given transform to the nearest CUGuiScreen on it or its parents; a
            // null transform returns null.
            return _Transform.gameObject.GetComponentInParent<CUGuiScreen>();
        }
        return null;
    }
}
