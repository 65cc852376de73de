using System;
using System.Collections.Generic;
using static CRTypes;
using HarborMaster;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

//
// The list of elements shown in the Questbar
//
public class CGuiQuestList : CGuiLogicBase {
    public Vector2 buttonDistance = new Vector2( 0, -160 );
    
    // Prefabs
    private CCMonoBehaviour.CTutorialDialogButton m_tutDialogButtonTemplate;
    private RectTransform m_speechBubbleTemplate;

    // Child transforms
    private ScrollRect                m_questScrollRect;
    private RectTransform             m_questListContent;
    private RectTransform             m_bubbleContainer;
    private Button                    m_btnArrowUp;
    private Button                    m_btnArrowDown;

    private List<CQuestListButtonBase>  m_questListButtons = new List<CQuestListButtonBase>(); // list of active quest buttons

    private bool m_bBtnDownIsDown;
    private bool m_bBtnUpIsDown;
    private bool m_bQuestListDirty;
    private float m_fScrollRectMaxHeight;

    // this is definitely not the nicest way to do the job, but may be ok considering
    // that there is only one Questbar (thus) UI until the next big refactoring
    public static CGuiQuestList CurrentInstance;

    #region CGuiLogicBase Implementation

    public CGuiQuestList() {
        Scene = "QuestBar";
        IsPopup = false;
    }

    public override void OnStart() {
        base.OnStart();

        // Find the child transforms of the main questlist GUI screen (.sce)
        m_questListContent = FindTransform( "Content", true );
        m_bubbleContainer = FindTransform( "BubbleContainer", true );
        m_questScrollRect = FindElement<ScrollRect>( "ScrollElements", true );
        // A sensitivity of zero stops mouse-wheel scrolling, so the list moves only by dragging or
        // by holding an arrow button.
        m_questScrollRect.scrollSensitivity = 0;

        m_speechBubbleTemplate = FindTransform( "SpeechBubble", true );
        // The bubble and the button template stay inactive in the scene and are only cloned, so
        // they never show as list entries themselves.
        m_speechBubbleTemplate.gameObject.SetActive( false );

        // Prefabs
        m_tutDialogButtonTemplate = CUnityUtils.FindScript<CCMonoBehaviour.CTutorialDialogButton>(m_questListContent.gameObject, "TutorialQuest", true );
        m_tutDialogButtonTemplate.gameObject.SetActive( false );
        
        // Buttons
        m_btnArrowUp = FindElement<Button>( "ARROWup", true );
        m_btnArrowUp.gameObject.SetActive( false );
        // The arrows listen for Down events so OnUGuiEvent can track press and release and scroll
        // for as long as one is held.
        GuiScreens[ 0 ].AddTriggerEvents( m_btnArrowUp, EUGuiEvents.Down );
        m_btnArrowDown = FindElement<Button>( "ARROWdown", true );
        m_btnArrowDown.gameObject.SetActive( false );
        GuiScreens[ 0 ].AddTriggerEvents( m_btnArrowDown, EUGuiEvents.Down );

        // manage the position of the items in list
        CQuestManager.Instance.OnQuestRemoved += OnQuestRemoved;
        // The scroll rect's height as set up in the scene is taken as the cap that LayoutQuestList
        // never grows past.
        ResizeQuestList();
        // Forces a layout on the first update, even when no buttons exist yet.
        m_bQuestListDirty = true;
        m_questScrollRect.onValueChanged.AddListener( OnScrollRectValueChanged );
        // Arrows are set from the start position so they are correct before any scroll happens.
        UpdateNavigationArrows( m_questScrollRect.verticalNormalizedPosition );

        // this is definitely not the nicest way to do the job, but may be ok considering
        // that there is only one Questba; (thus) UI until the next big refactoring
        CurrentInstance = this;
        
        // make sure the quest list is visible/interactable
        GuiScreens[ 0 ].Canvas.sortingOrder = 6000;
    }

    public void SetEnabled( bool _bEnabled ) {
        GuiScreens[ 0 ].gameObject.SetActive( _bEnabled );
    }

    private void ResizeQuestList() {
        m_fScrollRectMaxHeight = m_questScrollRect.GetComponent<RectTransform>().sizeDelta.y;
    }

    public void Clear() {
        RemoveAllQuestListButtons();
    }

    public override void OnEnd() {
        if (CQuestManager.Instance != null)
            CQuestManager.Instance.OnQuestRemoved -= OnQuestRemoved;
        RemoveAllQuestListButtons();

        // this is definitely not the nicest way to do the job, but may be ok considering
        // that there is only one Questba; (thus) UI until the next big refactoring
        CurrentInstance = null;

        base.OnEnd();
    }

    // this is a hack to deal with bad loading code
    // since this is the "Persistant" Questbar, when we change scene 
    // and reload this scene, the removeListener function is not called
    // the bar still listen to the Quest Removed Event and when it is triggered
    // before we load the Manager again, we have it remove element in the list
    // thus causing issue.
    // For now, i put this here, but it need to be properly fix by the creation 
    // of the meta scene that will allow us to have data loaded only once, and use
    // the oninit/onstart/onend/ondestroy pattern correctly and separate code in 
    // critical place where we can unit test it to some degree 
    public void OnDestroy()
    {
        // Listeners are detached here as well as in OnEnd, because on a scene reload OnEnd may not
        // run and a stale listener would edit a list that is being torn down.
        m_questScrollRect.onValueChanged.RemoveListener( OnScrollRectValueChanged );
        if (CQuestManager.Instance != null)
            CQuestManager.Instance.OnQuestRemoved -= OnQuestRemoved;

        CurrentInstance = null;
    }

    #endregion

    #region Quest Handling

    private void OnQuestRemoved( CQuest _quest ) {
        // Every button for the removed quest goes, whatever its type.
        RemoveAllQuestListButtons( _quest, EQuestListButtonType.ALL );
    }

    public void AddTutorialDialogButton( CQuestTutorialDialogNode _node ) {
        CCMonoBehaviour.CTutorialDialogButton tutDialogButton = CreateTutorialDialogButton( _node );
        // A quest keeps at most one tutorial dialog button, so older ones for the same quest are
        // removed before the new one is added.
        RemoveAllQuestListButtons( tutDialogButton.Quest, EQuestListButtonType.TUTORIAL_DIALOG );
        AddQuestListButton( tutDialogButton );
    }

    #endregion

    #region List Management

    private void AddQuestListButton( CQuestListButtonBase _button ) {
        // Passing false keeps the local layout of the prefab, not its world position, when it
        // moves under the content.
        _button.RootTransform.SetParent( m_questListContent.transform, false );
        _button.ParentScrollRect = m_questScrollRect;
        _button.RootTransform.gameObject.SetActive( true );
        
        // setup callbacks for all buttons: any or all of these may make the questbar rearrange itself
        foreach( Button b in _button.Buttons ) {
            GuiScreens[ 0 ].SetupCallbackReceiver( b );
        }

        m_questListButtons.Add( _button );
        // Layout is put off until the next OnUpdate, so several adds in one frame cost a single
        // layout pass.
        m_bQuestListDirty = true;
    }

    /// <summary>
    /// HasFlag matches when every bit of the filter is set on the button's type, so the filter must
    /// be a subset of the button's flags.
    /// </summary>
    private List<CQuestListButtonBase> FindQuestListButtons( CQuest _quest, EQuestListButtonType _filterType ) {
        List<CQuestListButtonBase> buttons = new List<CQuestListButtonBase>();
        for( int i = 0; i < m_questListButtons.Count; i++ ) {
            CQuestListButtonBase questButton = m_questListButtons[ i ];
            if( questButton.Quest == _quest && questButton.ButtonType.HasFlag( _filterType ) ) {
                buttons.Add( questButton );
            }
        }
        return buttons;
    }

    public void EnableQuestListButtons(bool enable)
    {
        m_bubbleContainer.gameObject.SetActive(enable);
    }

    public void RemoveAllQuestListButtons( CQuest _quest, EQuestListButtonType _filterType ) {
        // A separate list is collected first because RemoveQuestListButton changes
        // m_questListButtons, and changing it while iterating it would throw.
        List<CQuestListButtonBase> questButtons = FindQuestListButtons( _quest, _filterType );
        foreach( CQuestListButtonBase questButton in questButtons ) {
            RemoveQuestListButton( questButton );
        }
    }

    private void RemoveAllQuestListButtons() {
        // reverse loop to make sure we remove all buttons
        for( int i = m_questListButtons.Count - 1; i >= 0; i-- ) {
            CQuestListButtonBase questButton = m_questListButtons[ i ];
            RemoveQuestListButton( questButton );
        }
    }

    private void RemoveQuestListButton( CQuestListButtonBase _button ) {
        // Deinit runs first, while the button is still parented and active, so it can unhook its
        // own listeners.
        _button.Deinit();

        m_questListButtons.Remove( _button );
        m_bQuestListDirty = true;

        // Detaching and deactivating right away hides the button this frame, because Destroy only
        // takes effect at the end of the frame.
        _button.RootTransform.SetParent( null );
        _button.RootTransform.gameObject.SetActive( false );
        UnityEngine.GameObject.Destroy( _button.RootTransform.gameObject );
    }

    #endregion

    #region Various Button Creation

    private CCMonoBehaviour.CTutorialDialogButton CreateTutorialDialogButton( CQuestTutorialDialogNode _node ) {
        // Clones are spawned far off-screen at x = -3000 so they never flash at the origin before
        // the next layout places them.
        GameObject go = (GameObject)GameObject.Instantiate( m_tutDialogButtonTemplate.gameObject, new Vector3( -3000, 0, 0 ), new Quaternion() );
        CDralaviaDebug.Assert( go != null, "TutorialDialogButton template could not be instantiated." );

        CCMonoBehaviour.CTutorialDialogButton tutDialogButton = go.GetComponent<CCMonoBehaviour.CTutorialDialogButton>();
        CDralaviaDebug.Assert( tutDialogButton != null, "TutorialDialogButton Template missing a CTutorialDialogButton component." );

        // create Speech Bubble
        go = (GameObject)GameObject.Instantiate( m_speechBubbleTemplate.gameObject, new Vector3( -3000, 0, 0 ), new Quaternion() );
        CDralaviaDebug.Assert( go != null, "SpeechBubble template could not be instantiated." );

        RectTransform speechBubble = go.GetComponent<RectTransform>();
        CDralaviaDebug.Assert( speechBubble != null, "SpeechBubble RectTransform component is missing." );
        speechBubble.SetParent( m_bubbleContainer );
        speechBubble.transform.localScale = new Vector3( 1, 1, 1 );
        // The bubble starts hidden and lives in the bubble container rather than the scroll
        // content, so it is not clipped by the scroll view.
        speechBubble.gameObject.SetActive( false );
        
        tutDialogButton.SpeechBubble = speechBubble;
        tutDialogButton.TutDialogNode = _node;
        
        // The cast assumes the node's parent container is a rail world container; any other parent
        // throws InvalidCastException.
        CQuest quest = ((RailWorld.VSL.CRailWorldNodeContainer)_node.ParentContainer).Quest;
        tutDialogButton.name = "TutorialDialog_" + CQuestManager.Instance.GetQuestName( quest.uid ) + "_" + _node.ID;
        tutDialogButton.Init();

        return tutDialogButton;
    }
    #endregion

    #region Updating

    public override void OnUpdate() {
        if( m_bQuestListDirty ) {
            LayoutQuestList();
        }

        if( m_bBtnUpIsDown ) {
            // Holding an arrow moves 0.005 of the normalized range per frame, so a full scroll
            // takes about 200 frames, and the speed depends on the frame rate.
            if( m_questScrollRect.verticalNormalizedPosition < 1.0f ) {
                m_questScrollRect.verticalNormalizedPosition += 0.005f;
            }
        }
        else if( m_bBtnDownIsDown ) {
            if( m_questScrollRect.verticalNormalizedPosition > 0 ) {
                m_questScrollRect.verticalNormalizedPosition -= 0.005f;
            }
        }

    }

    
    private void OnScrollRectValueChanged( Vector2 _position ) {
        UpdateNavigationArrows( _position.y );
    }

    private void LayoutQuestList() {
        // List.Sort is not stable, so buttons with the same main-quest flag may swap order between
        // layouts.
        m_questListButtons.Sort( SortQuestList );

        // Evenly space the items in the list
        for( int i = 0; i < m_questListButtons.Count; i++ ) {
            CQuestListButtonBase questButton = m_questListButtons[ i ];

            questButton.RootTransform.localScale = new Vector3( 1, 1, 1 );
            // Buttons stack at a fixed step: with the default (0, -160) the third button, index 2,
            // sits at y = -320. Every button takes the template's z.
            questButton.RootTransform.localPosition = new Vector3( i *buttonDistance.x, i * buttonDistance.y, m_tutDialogButtonTemplate.transform.localPosition.z );
        }

        float questButtonHeight;
        questButtonHeight = m_tutDialogButtonTemplate.GetComponent<RectTransform>().sizeDelta.y;

        // resize list area accordingly
        float listHeight = m_questListButtons.Count * questButtonHeight;
        RectTransform contentRectTransform = m_questListContent.GetComponent<RectTransform>();
        contentRectTransform.sizeDelta = new Vector2( contentRectTransform.sizeDelta.x, listHeight );

        RectTransform scrollRectTransform = m_questScrollRect.GetComponent<RectTransform>();
        // The viewport shrinks to fit a short list, but never grows past the height recorded at
        // start; for example 2 buttons of 150 each give 300 if the cap is 500.
        scrollRectTransform.sizeDelta = new Vector2( scrollRectTransform.sizeDelta.x, listHeight > m_fScrollRectMaxHeight ? m_fScrollRectMaxHeight : listHeight );
        UpdateNavigationArrows( m_questScrollRect.verticalNormalizedPosition );

        m_bQuestListDirty = false;
        for(int i = 0; i < m_questListButtons.Count; ++i)
        {
            CQuestListButtonBase questButton = m_questListButtons[i];
            CIgnoreRaycastRect iRaycastRect = questButton.GetComponent<CIgnoreRaycastRect>();
            // Raycast rects are recomputed after the move, since their bounds follow the new
            // positions; every button needs a CIgnoreRaycastRect or this line throws.
            iRaycastRect.Recalc();
        }
    }

    private int SortQuestList( CQuestListButtonBase _a, CQuestListButtonBase _b ) {
        bool aMainQuest = CQuestManager.Instance.IsMainQuest( _a.Quest.uid );
        bool bMainQuest = CQuestManager.Instance.IsMainQuest( _b.Quest.uid );
        // Non-main quests get 0 and main quests get 1, so main quests sort after the others, lower
        // in the list.
        int compare = Convert.ToInt32( aMainQuest ) - Convert.ToInt32( bMainQuest );
        return compare;
    }

    private void UpdateNavigationArrows( float _scrollPct ) {
        // Arrows and dragging are only enabled when the content is taller than the viewport.
        bool bNavigationNecessary = m_questListContent.sizeDelta.y > m_questScrollRect.GetComponent<RectTransform>().sizeDelta.y;
        bool bShowBtnDown = bNavigationNecessary && _scrollPct > 0;
        bool bShowBtnUp = bNavigationNecessary && _scrollPct < 1;
        m_btnArrowDown.gameObject.SetActive( bShowBtnDown );
        m_btnArrowUp.gameObject.SetActive( bShowBtnUp );

        // No interaction if the arrow is not visible
        if( !bShowBtnDown ) {
            // A hidden arrow gets no PointerUp, so its held flag is cleared here to stop it
            // scrolling forever.
            m_bBtnDownIsDown = false;
        }
        if( !bShowBtnUp ) {
            m_bBtnUpIsDown = false;
        }

        m_questScrollRect.vertical = bNavigationNecessary;
    }
    #endregion
    #region Callbacks

    public override void OnUGuiButtonReleased(Selectable _Button, string _Identifier)
    {
        // This calls the base Pressed handler, not Released, so the base logic for pressed buttons
        // runs on release.
        base.OnUGuiButtonPressed(_Button, _Identifier);

        CDralaviaDebug.Log("id: " + _Identifier + " Button: " + _Button);
        CQuestListButtonBase questButtonScript = CUnityUtils.FindScriptInParent<CQuestListButtonBase>( _Button.gameObject );
        if( questButtonScript != null ) {
            questButtonScript.HandleButtonPressed();
        }
    }
    
    public override void OnUGuiEvent( EventTriggerType _EventType, Selectable _Button ) {
        base.OnUGuiEvent( _EventType, _Button );

        if( _Button.name == "ARROWdown" ) {
            // Any event other than PointerDown, such as PointerUp, counts as released.
            m_bBtnDownIsDown = _EventType == EventTriggerType.PointerDown;
        }
        else if( _Button.name == "ARROWup" ) {
            m_bBtnUpIsDown = _EventType == EventTriggerType.PointerDown;
        }
    }
    #endregion
}
