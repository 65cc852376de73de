/*
 * Shows short text notices in a singleton HUD, one at a time, each in a box chosen by its style.
 * Every DisplayMessage overload builds or passes a CMessageHUDObject to SetMessage. SetMessage
 * queues the message if the HUD has not started, or if a QUEUED message would cut in while another
 * is displayed, pausing or pending. Otherwise SetMessage configures the style's box and plays a
 * sound, and PostUpdate shows it a few frames later and runs its display timer. When that timer
 * ends the boxes are hidden; if messages are waiting, a pause starts, and after it the next one is
 * dequeued.
 */
using System;
using System.Collections.Generic;
using Dralavia;
using UnityEngine;
using UnityEngine.UI;

public class CMessageHUD : CGuiLogicBase {
    #region constants
    private const float PauseTimer = 1.0f;

    #endregion
    #region classes

    /// <summary>
    /// Wraps one style's box, found under the HUD by the style's name; the text element is
    /// required, while the icon and extra image are optional.
    /// </summary>
    public class CMessageBox : CGuiLogicComponent{
        public Text m_tbMessage;
        private Image m_iconImage;
        private Image m_additionalImage;
       
        public float m_DisplayTime;

        //-----------------------------------
        public CMessageBox(CMessageHUD _parent, MessageHUDStyle _style) {
            Init(_parent, _parent.FindTransform(_style.ToString(), true));
            _parent.AddGuiComponent(this);
        }

        //-----------------------------------
        protected override void OnInitGuiElements() {
            base.OnInitGuiElements();
            
            m_tbMessage = FindElement<Text>("TbMessage", true);
            m_iconImage = FindElement<Image>("Icon", false);
            m_additionalImage = FindElement<Image>("AdditionalImage", false);

        }

        //-----------------------------------
        public void Configure(CMessageHUDObject _msgObj) {
            m_DisplayTime = _msgObj.DisplayTime;
            m_tbMessage.text = _msgObj.Message;

            // The icon and extra image are only touched when the element exists and already holds
            // a sprite; it is then hidden for a message without one and swapped in otherwise.
            if(m_iconImage != null && m_iconImage.sprite != null) {
                m_iconImage.gameObject.SetActive(_msgObj.Icon != null);
                if(_msgObj.Icon != null) {
                    m_iconImage.sprite = _msgObj.Icon;
                }
            }

            if(m_additionalImage != null  && m_additionalImage.sprite != null) {
                m_additionalImage.gameObject.SetActive(_msgObj.AdditionalImage != null);
                if(_msgObj.AdditionalImage != null) {
                    m_additionalImage.sprite = _msgObj.AdditionalImage;
                }
            }
        }
    }

    #endregion
    #region members

    protected Dictionary<MessageHUDStyle, CMessageBox>  m_MessageBoxes = new Dictionary<MessageHUDStyle, CMessageBox>();
    private static CMessageHUD s_Instance;

    private RectTransform m_DialogRoot;

  

    private Vector3 m_vNormalScale;

   
    private CMessageBox m_MessageBox;

    private float m_fOpticalPadding = 17f;

    private float m_messageDisplaySecondsLeft = 0.0f;
    private float m_fDisplayQueuePauseSecondsLeft = 0.0f;

    private Queue<CMessageHUDObject> m_MessageQueue = new Queue<CMessageHUDObject>();

    /// <summary>
    /// Frames left before a configured message becomes visible: -1 means none is pending, and
    /// SetMessage sets 2 so PostUpdate counts down to 0 and then shows it.
    /// </summary>
    protected int m_iSetMessageWaitFrames = -1;
    #endregion

    //-----------------------------------
    public CMessageHUD() {
        Scene = "MessageHUD";
        // The most recently constructed HUD becomes Instance; OnEnd sets it back to null.
        s_Instance = this;
        this.IsPopup = false;
    }
    //-----------------------------------
    static CMessageHUD() {
    }

    //-----------------------------------
    public static CMessageHUD Instance {
        get { return s_Instance; }
    }
    //-----------------------------------
    public override void OnStart() {
        base.OnStart();
        // Grab Gui Elements
        m_DialogRoot = this.FindTransform("DialogRoot");

        m_vNormalScale = m_DialogRoot.transform.localScale;

        // build the message boxes for each style:
        foreach(MessageHUDStyle style in Enum.GetValues(typeof(MessageHUDStyle))) {
            // One box per enum value, each looked up by the value's name under the HUD.
            m_MessageBoxes[style] = new CMessageBox(this, style);
        }

        // Hide Gui elements
        SetGuiElementsVisible(false, true);
        var canvas = GuiScreens[0].gameObject.GetComponent<Canvas>();
        // A high sorting order draws this canvas above canvases with a lower order.
        canvas.sortingOrder = 1000;
        // Notices sent before start were queued; begin draining them.
        StartPauseTimer();
    }
    //-----------------------------------
    public override void OnEnd() {
        base.OnEnd();
        s_Instance = null;
    }
    //-----------------------------------
    protected void RecalculateTextBoxSize() {
        
    }
    //-----------------------------------
 
    //-----------------------------------
    private void SetGuiElementsVisible(bool _active) {
        SetGuiElementsVisible(_active, false);
    }

    //-----------------------------------
    private void SetGuiElementsVisible(bool _active, bool _force) {
        SetGuiElementsActive(_active);
    }

    //-----------------------------------
    private void SetGuiElementsActive(bool _active) {

        // disable all
        foreach(KeyValuePair<MessageHUDStyle, CMessageBox> iter in m_MessageBoxes) {
            // Only the current box stays visible: all boxes are switched off first, then the
            // current one is switched on when showing.
            iter.Value.Active = false;
        }

        if(_active) { // enable the used one
            m_MessageBox.Active = _active;
        }
    }

    //-----------------------------------
    public void DisplayMessage(int _MessageId, MessageHUDStyle _Style, MessageHUDType _Type) {
        CMessageHUDObject msgObject = new CMessageHUDObject();
        msgObject.Type = _Type;
        msgObject.Style = _Style;
        msgObject.Message = CDralaviaLocaManager.GetInstance().Get(_MessageId);
        SetMessage(msgObject);
    }

    //-----------------------------------
    public void DisplayMessage(string _Message, MessageHUDStyle _Style, MessageHUDType _Type) {
        CMessageHUDObject msgObject = new CMessageHUDObject();
        msgObject.Type          = _Type;
        msgObject.Style         = _Style;
        msgObject.Message       = _Message;
        SetMessage(msgObject);
    }

    public void DisplayMessage(string _Message, MessageHUDStyle _Style, MessageHUDType _Type, string _AudioName) {
        CMessageHUDObject msgObject = new CMessageHUDObject();
        msgObject.Type          = _Type;
        msgObject.Style         = _Style;
        msgObject.Message       = _Message;
        msgObject.AudioName     = _AudioName;
        SetMessage(msgObject);
    }

    //-----------------------------------
    public void DisplayMessage(CMessageHUDObject _Object) {
        SetMessage(_Object);
    }

    //-----------------------------------
    protected void SetMessage(CMessageHUDObject _Object) {
        // check if a queued message is trying to push itself in front of a displayed one
        if(!m_bStarted || (_Object.Type == MessageHUDType.QUEUED && (m_messageDisplaySecondsLeft > 0.0f || m_fDisplayQueuePauseSecondsLeft > 0.0f || m_iSetMessageWaitFrames >= 0))) {
            // stop that!
            m_MessageQueue.Enqueue(_Object);
            return; 
        }

        // Non-QUEUED types skip the queue check and replace the current box even mid-display;
        // ShowMessage later restarts the display timer with the new message's time.
        m_MessageBox = m_MessageBoxes[_Object.Style];
        m_MessageBox.Configure(_Object);

        CDralaviaDebug.Log("DisplayMessage: " + _Object.Message);

        if (CAudioManager.Instance != null) {
			// A missing or empty audio name is replaced by a default effect and written back onto
			// the message object.
			if (_Object.AudioName == null || _Object.AudioName == string.Empty) {
				_Object.AudioName = "sfx_map_univ_pin_plug";
			}
			CAudioManager.Instance.Play(_Object.AudioName, PlayType.sfx);
		}

        // Visibility is deferred until PostUpdate runs this count down, and a non-negative count
        // also makes later QUEUED messages wait in the queue.
        m_iSetMessageWaitFrames = 2;
    }

    protected void ShowMessage() {
        RecalculateTextBoxSize();
        
        SetGuiElementsVisible(true);
        m_messageDisplaySecondsLeft = m_MessageBox.m_DisplayTime;
        m_iSetMessageWaitFrames = -1; // we are done waiting
    }

    //-----------------------------------
    public override void PostUpdate() {
        base.PostUpdate();

        // The display and pause timers are exclusive through the else-if, so the pause only counts
        // down while nothing is displayed.
        if(m_messageDisplaySecondsLeft > 0.0f) {
            m_messageDisplaySecondsLeft -= CUtils.DeltaTime;
            if(m_messageDisplaySecondsLeft <= 0.0f) {
                SetGuiElementsVisible(false);
                // With an empty queue no pause starts, and the HUD stays idle until the next
                // SetMessage, which then shows directly.
                StartPauseTimer();
            }
        }
        else if(m_fDisplayQueuePauseSecondsLeft > 0.0f) {
            m_fDisplayQueuePauseSecondsLeft -= CUtils.DeltaTime;
            if(m_fDisplayQueuePauseSecondsLeft <= 0.0f) {
                DequeueAndCreateMessage();
            }
        }

        // After SetMessage sets 2, successive PostUpdate calls take it to 1 and then 0, and the
        // call that finds 0 shows the message and resets the count to -1.
        if(m_iSetMessageWaitFrames == 0) {
            ShowMessage();
        }
        else if(m_iSetMessageWaitFrames > 0) {
            m_iSetMessageWaitFrames--;
        }
            
    }
    //-----------------------------------
    public override void OnUpdate() {
        base.OnUpdate();
    }

    //-----------------------------------
    protected void StartPauseTimer() {
        if(m_MessageQueue.Count > 0) {
            // Waits PauseTimer (1.0) of delta time before the next queued message; nothing starts
            // when the queue is empty.
            m_fDisplayQueuePauseSecondsLeft = PauseTimer;
            CDralaviaDebug.Log("StartPauseTimer");
        }
    }

    //-----------------------------------
    protected void DequeueAndCreateMessage() {
        CDralaviaDebug.Log("DisplayNextText");
        CMessageHUDObject listObject = m_MessageQueue.Dequeue();
        // The dequeued message goes back through SetMessage, which can re-queue it at the back if
        // another message is pending at that moment.
        SetMessage(listObject);
    }
    //-----------------------------------
}
