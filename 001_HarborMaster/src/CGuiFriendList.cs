/*
 * Shows the player's friends as a horizontal, scrollable strip of elements cloned from hidden
 * templates, with an invite element and a per-friend action bar. The element list is rebuilt from
 * the friend manager's filtered friends whenever friends arrive, the resolution changes or the
 * search text changes. Button presses start a long-press timer that opens the action bar, and the
 * release handler dispatches clicks unless a long press or drag has already consumed the gesture.
 * Received friend requests are shown one at a time as queued dialogs, each answer or server
 * response moving on to the next. OnStart must run first, because it resolves every UI reference
 * the other methods use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using HarborMaster;


//! Visualizes friends in shortcut menu from map screen.
public class CGuiFriendList : CGuiLogicBase
{
	// Singleton reference
	public static CGuiFriendList Instance;

	// Direct references to prefabs
  private GameObject m_FriendInviteElementTemplate;
  /// <summary>
  /// Each template is deactivated in OnStart, so Unity clones made from it start inactive until
  /// AppendElement activates them.
  /// </summary>
  private GameObject m_FriendElementTemplate;
  private GameObject m_RequestPendingElementTemplate;
  private GameObject m_RequestRejectedElementTemplate;
  private GameObject m_FriendActionBarTemplate;

	// References to UI objects
  private RectTransform m_FriendListRoot;
  private RectTransform m_FriendListInputPanel;
  private ScrollRect m_ScrollRect;
  private RectTransform m_ListContent;
  private RectTransform m_ListMask;
  private CFriendActionBar m_FriendActionBar;
  private CUGuiProgressBarTweened m_fpBar;
  private Text m_txtFPLevel;
	private Button m_btnToggleFriendList;
	private RectTransform m_rootTransform;
	private bool m_bShowing = false;
  private bool m_bSearchFriendsTextInputEnabled = false;
  private CGuiTextInput m_textInputSearchFriends;
	private Text m_tbSearchFriends;
  private CTimerManager.STimer m_LongPressTimer = null;
  private bool m_DoNotHandleReleasedEvent = false;

  /// <summary>
  /// Holds the live element instances in display order; index i is placed at i times the cell width
  /// by RebuildFriendsList.
  /// </summary>
  private List<CCMonoBehaviour.CGuiFriendElement> m_Elements = new List<CCMonoBehaviour.CGuiFriendElement>();
  /// <summary>
  /// Once the element count exceeds this, a second invite element is appended at the end of the
  /// list.
  /// </summary>
  private int m_NumElementsPerPage = 4;

  /// <summary>
  /// Queue of received requests still waiting for a dialog; ProcessNextFriendRequest takes entries
  /// from the front one at a time.
  /// </summary>
  private List<Friend> m_friendRequestsToProcess = new List<Friend>();
  /// <summary>
  /// Last text read from the search input; OnUpdate compares against it so the list is refiltered
  /// only when the text changes.
  /// </summary>
  private string m_lastSearchFriendString = string.Empty;


	// Constructor
	public		CGuiFriendList()
	{
		// Names the scene this logic loads, and marks the screen as a non-popup.
		GuiScene = "FriendList";			// Link to zerg scene
    IsPopup  = false;
	}
	
	// logic start, called after widget (screen) loaded; suitable for member initialization
	public override void		OnStart()
	{
		// Singleton instance assignment
		Instance = this;

    // Both subscriptions are removed again in OnEnd.
    CGuiManager.Instance.OnResolutionChanged += OnResolutionChanged;
    CSelectionManager.Instance.onEmptyClick  += OnEmptyClick;

    m_btnToggleFriendList = FindElement<Button>( "btn_toggleFriendList", true );

		// Find input textfield
		m_tbSearchFriends = FindElement<Text>(   "tb_SEARCHFRIEND", true );
		
		// The search field gets its own text input manager, which OnUpdate polls only while search
		// input is enabled.
		var zergForm = new CGuiTextInputForm( m_tbSearchFriends );			// Create a form with supported text inputs (from zerg tags)
		m_textInputSearchFriends = new CGuiTextInput( zergForm, false );							// Create new text input manager
		m_textInputSearchFriends.SetInputText(m_tbSearchFriends, string.Empty); // Set input text to display value

		m_rootTransform = FindTransform("Panel", true);

    m_FriendListInputPanel = FindTransform("PanelInput", true);
    m_FriendListInputPanel.gameObject.SetActive( false );

    m_FriendListRoot = FindTransform("FriendListRoot", true);

    m_ScrollRect = FindElement<ScrollRect>("ScrollElements", true);
    // Zero sensitivity stops the mouse wheel from scrolling the list; dragging still scrolls it.
    m_ScrollRect.scrollSensitivity = 0.0f; // Disable scrolling by mouse wheel
    
    m_ListContent = FindTransform("Content", true);
    m_ListMask    = FindTransform("FriendMask", true);

    // The action bar template stays hidden; OpenFriendActionBar clones it on first use.
    m_FriendActionBarTemplate = FindTransform("FriendActionBar", true).gameObject;
    m_FriendActionBarTemplate.gameObject.SetActive( false );

    m_FriendElementTemplate = FindTransform("FriendTemplate", true).gameObject;
    m_FriendElementTemplate.SetActive(false);
    m_FriendInviteElementTemplate = FindTransform("AddFriendTemplate", true).gameObject;
    m_FriendInviteElementTemplate.SetActive(false);
    m_RequestPendingElementTemplate = FindTransform("RequestPendingTemplate", true).gameObject;
    m_RequestPendingElementTemplate.SetActive(false);
    m_RequestRejectedElementTemplate = FindTransform("RequestRejectedTemplate", true).gameObject;
    m_RequestRejectedElementTemplate.SetActive(false);

    // The friendship progress bar is found by one name as both a RectTransform and an Image, and
    // starts at zero with no tween.
    RectTransform progressBarRectTransFromLevel = FindTransform("bar_FriendsLVL", true);
    Image         progressBarImgFromLevel       = FindElement<Image>("bar_FriendsLVL", true);
    m_fpBar = new CUGuiProgressBarTweened(progressBarImgFromLevel, null, progressBarRectTransFromLevel, null);
    m_fpBar.SetProgressNoTween(0.0f);

    m_txtFPLevel = FindElement<Text>("tb_FriendsLevel", true);
    m_txtFPLevel.text = "0";


    // First, build the element list from the current friends cache.
    CFriendManager.Instance.delegateOnFriendsReceived += OnFriendsListReceived;
    // Called directly with a null response so the list is built from the current cache before any
    // async update arrives.
    OnFriendsListReceived(null);


    // Second, update the element list's contents by processing received friend invites.
    ProcessFriendRequests();

    
    // Lastly, actually build the GUI with the right filter applied.
    RebuildFriendsList( CFriendManager.Instance.GetFilteredFriends() );


		// Generic quest trigger watch.
		CQuestTriggers.Instance.TriggerReceivers += OnGenericTrigger;
		// The friend bar and its toggle button start hidden if the quest trigger has already
		// fired; OnGenericTrigger repeats this check when the trigger fires later.
		bool bShowFriendBar = !CQuestTriggers.Instance.CheckTriggered("ShowGUI\\HideFriendBar");
		m_btnToggleFriendList.gameObject.SetActive(bShowFriendBar);
		m_FriendListRoot.gameObject.SetActive(bShowFriendBar);

		// Final cleanup.
		Hide();
	}

  /// <summary>
  /// Unsubscribes from every event hooked in OnStart and destroys the element instances, so no
  /// callbacks reach this logic after it ends.
  /// </summary>
  public override void OnEnd()
  {
    // The manager singletons may already be gone during shutdown, so these two are checked for
    // null before unsubscribing.
    if (CFriendManager.Instance != null)
    {
      CFriendManager.Instance.delegateOnFriendsReceived -= OnFriendsListReceived;
    }
    if (CSelectionManager.Instance != null)
    {
      CSelectionManager.Instance.onEmptyClick -= OnEmptyClick;
    }

    // Destroys the cloned element GameObjects, which are children of the list content rather than
    // held by the templates.
    RemoveAllElements();

    CGuiManager.Instance.OnResolutionChanged -= OnResolutionChanged;
		CQuestTriggers.Instance.TriggerReceivers -= OnGenericTrigger;

    // Clears the singleton so outside code calling Instance sees null after teardown.
    Instance = null;

    base.OnEnd();
  }

  //! Handle quest triggers perhaps related to this GUI.
	private void OnGenericTrigger(string _TriggerName, float _Value)
	{
		// Only reacts to the one trigger that controls friend bar visibility; all other triggers
		// are ignored.
		if (_TriggerName == "ShowGUI\\HideFriendBar")
		{
			bool bShowFriendBar = !CQuestTriggers.Instance.CheckTriggered("ShowGUI\\HideFriendBar");
			m_btnToggleFriendList.gameObject.SetActive(bShowFriendBar);
			m_FriendListRoot.gameObject.SetActive(bShowFriendBar);
		}
	}

  //-----------------------------------------------------------------------------
  public override void                OnUpdate()
  {
    base.OnUpdate();

    // The search text is read every frame while input is enabled; filtering runs only on a change,
    // e.g. typing "an" after "a" filters once per new character.
    if (m_bSearchFriendsTextInputEnabled == true)
    {
      m_textInputSearchFriends.Update();

      string inputText = m_textInputSearchFriends.GetInputText( m_tbSearchFriends, true );
      if (m_lastSearchFriendString != inputText)
      {
        m_lastSearchFriendString = inputText;
        ApplySearchFilter( inputText );
      }
    }

    // Keeps the action bar attached to its focused element every frame, so it follows the element
    // when the list scrolls, and hides it once no element has focus.
    if (m_FriendActionBar != null)
    {
      if (m_FriendActionBar.FocusedFriendElement == null)
      {
        m_FriendActionBar.Hide();
      }
      else
      {
        m_FriendActionBar.RootTransform.position = m_FriendActionBar.FocusedFriendElement.RootTransform.position;
      }
    }
  }
  //-----------------------------------------------------------------------------
  public void                         SetSearchFriendsTextInputEnabled(bool _bEnabled)
  {
    // Enabling restores the last search text and makes the search field the active input object;
    // disabling clears the displayed text but keeps m_lastSearchFriendString, so the filter comes
    // back when input is enabled again.
    m_bSearchFriendsTextInputEnabled = _bEnabled;
    if (_bEnabled == true)
    {
      m_textInputSearchFriends.SetInputText(m_tbSearchFriends, m_lastSearchFriendString);
      m_textInputSearchFriends.ChangeInputObject(m_tbSearchFriends);
    }
    else
    {
      // Clearing only the displayed text leaves the last filtered list on screen.
      m_textInputSearchFriends.SetInputText(m_tbSearchFriends, string.Empty);
      CInputManager.Instance.CloseKeyboard(); // close keyboard in case its open
    }
  }

  //-----------------------------------------------------------------------------
  public void Show()
  {
		// Show and Hide switch only the panel under "Panel"; the toggle button and friend list
		// root are handled separately.
		m_bShowing = true;
    m_rootTransform.gameObject.SetActive(true);
  }
  
  //-----------------------------------------------------------------------------
  public void Hide()
  {
		m_bShowing = false;
    m_rootTransform.gameObject.SetActive(false);
    // Hiding always turns search input off, which also closes the on-screen keyboard.
    SetSearchFriendsTextInputEnabled(false);
	}

  //-----------------------------------------------------------------------------
  public void SetToggleButtonVisible(bool _bVis)
  {
    // The quest trigger overrides the caller, so the button stays hidden whenever the trigger is
    // set, even when _bVis is true.
    if (CQuestTriggers.Instance.CheckTriggered("ShowGUI\\HideFriendBar") == true)
    {
      _bVis = false;
    }

    if (m_btnToggleFriendList != null)
    {
      m_btnToggleFriendList.gameObject.SetActive(_bVis);
    }
  }
	
	//-----------------------------------------------------------------------------
	public void RestoreQuestTriggerVisibility()
	{
		// Only ever hides the toggle button; when the trigger is not set, visibility is left as it
		// is.
		if (CQuestTriggers.Instance.CheckTriggered("ShowGUI\\HideFriendBar") == true)
		{
			SetToggleButtonVisible(false);
		}
	}
  
	//-----------------------------------------------------------------------------
	public bool IsShowing
	{
		get { return m_bShowing; }
	}

  //-----------------------------------------------------------------------------
  public void SyncFPGui()
  { // Synchronize GUI with player friendship progression status
    // Sets the bar and level text at once from the player manager, with no tween, unlike
    // SetLevelFPBarPercentage, which animates.
    m_fpBar.SetProgressNoTween(CPlayerManager.Instance.GetFPPercentLevelDone());
    m_txtFPLevel.text = CPlayerManager.Instance.FriendshipLevel.ToString();
  }

  //-----------------------------------------------------------------------------
  public void SetLevelFP(int _level)
  {
    m_txtFPLevel.text = _level.ToString();
  }

  //-----------------------------------------------------------------------------
  public void SetLevelFPBarPercentage(float _percentLevelDone)
  {
    m_fpBar.SetProgress(_percentLevelDone);
  }
  
  //-----------------------------------------------------------------------------
  public void						OpenFriendActionBar( CFriendActionBarParams _params )
  {
    // The bar is created lazily, and created again if its RootTransform has been destroyed, for
    // example together with its scene objects.
    if (m_FriendActionBar == null || m_FriendActionBar.RootTransform == null)
    {
      // Cloning at a far off-screen position keeps the new bar from showing at a wrong spot for a
      // frame before it is placed below.
      GameObject actionBar = (GameObject)UnityEngine.Object.Instantiate(
                                            m_FriendActionBarTemplate,
                                            new Vector3(-3000, 0, 0), // Stand far off-screen until positioned.
                                            new Quaternion()
                                          );
      CDralaviaDebug.Assert(actionBar != null, "FriendActionBar template could not be instantiated.");
      
      RectTransform actionBarTransform = actionBar.GetComponent<RectTransform>();
      m_FriendActionBar = new CFriendActionBar(
                                actionBarTransform
                             );
      // Button events from the bar go to the first GUI screen, so they arrive in
      // OnUGuiButtonReleased with identifiers such as btn_friendaction_visit.
      m_FriendActionBar.SetupCallbackReceiver( GuiScreens[ 0 ] );
    }

    // Parenting with worldPositionStays false keeps the template's local layout; the world
    // position is then copied from the element it belongs to.
    m_FriendActionBar.RootTransform.SetParent( m_FriendListRoot, false );
    m_FriendActionBar.RootTransform.position = _params.friendElement.RootTransform.position;
    m_FriendActionBar.RootTransform.localScale = new Vector3( 1, 1, 1 );

    m_FriendActionBar.Show( _params );
  }

  //-----------------------------------------------------------------------------
  public bool                   IsFriendActionBarOpen()
  {
    return (m_FriendActionBar != null && m_FriendActionBar.IsShowing);
  }

  //-----------------------------------------------------------------------------
  private bool                  ToggleFriendActionBar( CCMonoBehaviour.CGuiFriendElement _elem )
  {
    // Returns false and closes the bar when it is already open on this same element, so a second
    // long press on it acts as a toggle; in every other case it returns true and the caller opens
    // the bar.
    if (IsFriendActionBarOpen() && m_FriendActionBar.FocusedFriendElement == _elem)
    {
      m_FriendActionBar.Hide();
      return false;
    }
    else
    {
      return true;
    }
  }

  //-----------------------------------------------------------------------------
  public void                   OnFriendsListReceived( CAsyncResponse _response )
  {
    // The response parameter is unused; the list is always rebuilt from the manager's cached,
    // filtered friends, so any search filter applied earlier is dropped.
    List<Friend> uninvitedFriends = CFriendManager.Instance.GetFilteredFriends();
    RebuildFriendsList( uninvitedFriends );
  }
  
  //-----------------------------------------------------------------------------
  public void                   ProcessFriendRequests()
  {
    // Replaces any queue left from an earlier call, then starts the dialog chain with the first
    // request.
    m_friendRequestsToProcess = CFriendManager.Instance.GetReceivedFriendRequests();

    ProcessNextFriendRequest();
  }
  
  //-----------------------------------------------------------------------------
  private void                  ProcessNextFriendRequest()
  {
    // An empty queue ends the chain; each accept, reject or later answer calls back here for the
    // next request.
    if (m_friendRequestsToProcess.Count > 0)
    {
      Friend next = m_friendRequestsToProcess[0];
      // The request leaves the queue before its dialog opens, so it is not shown twice.
      m_friendRequestsToProcess.Remove( next );
      
      OpenFriendRequestPopup( next );
    }
  }
  
  //-----------------------------------------------------------------------------
  public void                   ApplySearchFilter(string _searchString)
  {
    // Matching ignores case by lowering both sides; an empty search string matches every friend
    // because IndexOf of an empty string returns 0. The input must not be null.
    _searchString = _searchString.ToLowerInvariant();

    // Only friends already returned by GetFilteredFriends are searched, so the search narrows that
    // set and never adds to it.
    List<Friend> filteredFriends = CFriendManager.Instance.GetFilteredFriends();
    List<Friend> visibleFriends = new List<Friend>();

    // Find all friends with names that contain this search string.
    foreach (Friend friend in filteredFriends)
    {
      string friendName = friend.Name.ToLowerInvariant();
      
      if (friendName.IndexOf( _searchString ) > -1)
      {
        visibleFriends.Add( friend );
      }
    }

    // Rebuilding also re-adds the invite elements, so they stay visible whatever the search text
    // is.
    RebuildFriendsList( visibleFriends );
  }

  //-----------------------------------------------------------------------------
  private void                  RebuildFriendsList( List<Friend> _Friends )
  { // Rebuild the friends list based on the local cached list of friends

    // First, get rid of all existing elements.
    RemoveAllElements();

    // Add the invitation CTA element if we don't have max friends.
    if (CFriendManager.Instance.IsFriendListFull() == false)
    {
      // The leading invite element is counted in m_Elements, which matters for the trailing invite
      // check below.
      CreateAndAddFriendInviteElement();
    }
    
    // Add all friend elements to the list.
    for (int i = 0; i < _Friends.Count; i++)
    {
      Friend friend = _Friends[i];
      CreateAndAddFriendElement(friend);
    }

    // If we have at least 4 friends, add the invite button to the end of the list.
    if (m_Elements.Count > m_NumElementsPerPage && CFriendManager.Instance.IsFriendListFull() == false)
    {
      // With room for more friends and 4 friends, the count is 1 leading invite plus 4 = 5, which
      // is above 4, so a trailing invite is added; with 3 friends the count is 4 and no trailing
      // invite is added.
      CreateAndAddFriendInviteElement();
    }

    // Align all added elements end to end along the local X axis.
    float cellSizeX;
    {
      // Every cell uses the friend template's width, including the invite and request elements, so
      // all templates are laid out as if equally wide.
      Vector2 cellSize = m_FriendElementTemplate.GetComponent<RectTransform>().sizeDelta;
      cellSizeX = cellSize.x;
    }
    for (int i = 0; i < m_Elements.Count; i++)
    {
      CCMonoBehaviour.CGuiFriendElement element = m_Elements[i];
      element.RootTransform.localScale = new Vector3( 1, 1, 1 );
      // The z value is kept from the element's own transform, while x is set by index, e.g. a
      // width of 100 puts element 3 at x = 300.
      element.RootTransform.localPosition = new Vector3( i * cellSizeX, 0, element.transform.localPosition.z );
    }
    
    // Tell the list content object how wide it should be.
    float listContentWidth = m_Elements.Count * cellSizeX;
    // Content width is the element count times the cell width, e.g. 6 elements of 100 gives 600,
    // which the ScrollRect needs in order to scroll across all of them.
    RectTransform listContentRectTransform = m_ListContent.GetComponent<RectTransform>();
    listContentRectTransform.sizeDelta = new Vector2(
                                              listContentWidth,
                                              listContentRectTransform.sizeDelta.y
                                            );

    // And tell the mask to be at most 5 elements wide instead of expanding to fit all elements.
    int clampedMaxCells = 5;
    // Fewer than 5 elements shrink the mask to fit them exactly, e.g. 3 elements of 100 gives a
    // 300-wide mask; 5 or more give 500.
    if (m_Elements.Count < 5)
    {
      clampedMaxCells = m_Elements.Count;
    }
    float maskWidth = clampedMaxCells * cellSizeX;
    RectTransform maskRectTransform = m_ListMask.GetComponent<RectTransform>();
    maskRectTransform.sizeDelta = new Vector2(
                                     maskWidth,
                                     m_ListMask.GetComponent<RectTransform>().sizeDelta.y
                                   );

    // Then the ScrollRect element needs to change its offsets to surround this mask.
    float listWarpedOffsetMinX;
    // When the content is narrower than the root, the ScrollRect's left edge moves right by the
    // unused width, e.g. root 800 and content 300 give 500; wider content leaves it at 0.
    if (listContentWidth < m_FriendListRoot.rect.width)
    { // 1 out of bounds, the paddings in between need to be added to the min offset.
      listWarpedOffsetMinX = m_FriendListRoot.rect.width - listContentWidth;
    }
    else
    { // Case 18765: It actually needs to be pinned to the left.
      listWarpedOffsetMinX = 0.0f;
    }
    // The clipping mask is applied after the new sizes and offsets are set, so culling uses the
    // final layout.
    RectTransform scrollRectRectTransform = m_ScrollRect.GetComponent<RectTransform>();
    scrollRectRectTransform.offsetMin = new Vector2(
                                             listWarpedOffsetMinX,
                                             scrollRectRectTransform.offsetMin.y
                                           );
    
    // Case 20767: Need to cull elements outside of the clipping mask.
    m_ScrollRect.GetComponent<CUGuiClippingMask>().ApplyAll();
  }

  //-----------------------------------------------------------------------------
  private void                  OnResolutionChanged()
  {
    List<Friend> uninvitedFriends = CFriendManager.Instance.GetFilteredFriends();
    RebuildFriendsList( uninvitedFriends );
  }


  //-----------------------------------------------------------------------------
  private void                        AppendElement( CCMonoBehaviour.CGuiFriendElement _elem )
  {
    // Elements go under the list content so the ScrollRect moves them; RebuildFriendsList sets
    // their local position afterwards.
    _elem.RootTransform.SetParent( m_ListContent.transform );
    _elem.gameObject.SetActive( true );

    // Registers the element's buttons with the first GUI screen, so their presses and releases
    // reach the handlers in this class.
    _elem.SetupCallbackReceivers( GuiScreens[ 0 ] );
    
    m_Elements.Add( _elem );
  }

  //-----------------------------------------------------------------------------
  private void                        RemoveAllElements()
  {
    // Each GameObject is destroyed and the list is then replaced rather than cleared, so nothing
    // keeps references to the destroyed elements.
    for (int i = m_Elements.Count - 1; i >= 0; i--)
    {
      CCMonoBehaviour.CGuiFriendElement element = m_Elements[i];
      GameObject.Destroy( element.gameObject );
    }

    m_Elements = new List<CCMonoBehaviour.CGuiFriendElement>();
  }

  //-----------------------------------------------------------------------------
  private void                        CreateAndAddFriendInviteElement()
  {
    // The invite element is given null friend data; handlers check IsInviteElement or a null
    // Friend before reading friend state.
    CCMonoBehaviour.CGuiFriendElement inviteElement = CreateFriendElementFromTemplate( m_FriendInviteElementTemplate );
    inviteElement.Init(
                      this,
                      null
                   );
    AppendElement( inviteElement );
  }

  //-----------------------------------------------------------------------------
  private void                        CreateAndAddFriendElement( Friend _friendData )
  {
    CCMonoBehaviour.CGuiFriendElement friendElement;
    // Each supported friend state picks its template; any other state throws, so friend lists
    // passed to RebuildFriendsList may only hold these three states.
    switch (_friendData.State)
    {
      case Friend.EState.FRIEND:
        friendElement = CreateFriendElementFromTemplate( m_FriendElementTemplate );
        break;

      case Friend.EState.SENT_REQUEST:
        friendElement = CreateFriendElementFromTemplate( m_RequestPendingElementTemplate );
        break;

      case Friend.EState.RECEIVED_REJECTION:
        friendElement = CreateFriendElementFromTemplate( m_RequestRejectedElementTemplate );
        break;

      default:
        throw new GameLogicException( "No GuiFriendElement template for friend state " + _friendData.State );
    }
    
    friendElement.Init(
                       this,
                       _friendData
                    );
    AppendElement( friendElement );
  }

  //-----------------------------------------------------------------------------
  private CCMonoBehaviour.CGuiFriendElement  CreateFriendElementFromTemplate( GameObject _template )
  {
    // The clone keeps the template's inactive state and its off-screen position until
    // AppendElement activates it and layout places it.
    GameObject friendElement = (GameObject)UnityEngine.Object.Instantiate(
                                               _template,
                                               new Vector3(-3000, 0, 0), // Stand far off-screen until positioned.
                                               new Quaternion()
                                             );
    CDralaviaDebug.Assert( friendElement != null, "FriendElement from template " + _template.name + " could not be instantiated." );

    // The element script is added at runtime to the clone rather than coming from the template.
    return friendElement.AddComponent<CCMonoBehaviour.CGuiFriendElement>();
  }


  //-----------------------------------------------------------------------------
  private void OnEmptyClick(CEntity _entity)
  {
    // A click on empty world space closes an open action bar.
    if (IsFriendActionBarOpen())
    {
      m_FriendActionBar.Hide();
    }
  }
  
  /// <summary>
  /// Runs when the press timer fires, so the button has been held down; the first element whose
  /// button matches decides the action, and the loop stops there.
  /// </summary>
  private void OnLongPress( Selectable Button, CTimerManager.STimer Timer )
  {
    CDralaviaDebug.Log( "On Long Press" );
    
    foreach (var Element in m_Elements)
    {
      if (Button == Element.Button)
      {
        // Invite elements carry no friend, so a long press on them does nothing here.
        if (Element.Friend == null)
        {
          continue;
        }
        
        if (Element.Friend.State == Friend.EState.FRIEND)
        {
          // Set before toggling, so the coming release is not also treated as a tap even when the
          // toggle just closed the bar.
          m_DoNotHandleReleasedEvent = true;
          
          if (ToggleFriendActionBar(Element))
          {
            CFriendActionBarParams paramsObj = new CFriendActionBarParams( Element );
            paramsObj.visitButtonVisible  = true;
            // Accepted friends get a visit button, and a delete button only when the friend is
            // marked removable.
            paramsObj.deleteButtonVisible = Element.Friend.isRemovable;
            
            OpenFriendActionBar( paramsObj );
          }
        }
        else if (Element.Friend.State == Friend.EState.SENT_REQUEST)
        {	
          m_DoNotHandleReleasedEvent = true;
          
          if (ToggleFriendActionBar(Element))
          {
            CFriendActionBarParams paramsObj = new CFriendActionBarParams( Element );      
            paramsObj.visitButtonVisible  = false;
            // A pending sent request offers only delete, which cancels the request, and no visit.
            paramsObj.deleteButtonVisible = true;      
            
            OpenFriendActionBar( paramsObj );
          }     
        }

        // Only one element can own the pressed button, so the search stops at the first match even
        // if that element had no friend.
        break;
      }
    }
  }
  //-----------------------------------------------------------------------------
  public override void                OnUGuiButtonPressed( Selectable _Button, string _EventIdentifier )
  {
    // Every press on a list element starts its own timer, and only the latest is kept in
    // m_LongPressTimer for the release and drag handlers to remove.
    base.OnUGuiButtonPressed( _Button, _EventIdentifier );
    
    CDralaviaDebug.Log( "On Button Press" );
    foreach (var Element in m_Elements)
    {
      if (_Button == Element.Button)
      {
        var ScopedButton = _Button;
        
        CDralaviaDebug.Log( "Started Long Press" );
        // The button is captured in a local for the lambda, so the callback later reports the
        // button that started this timer.
        m_LongPressTimer = CTimerManager.Instance.AddTimer( "FriendListLongPress", 0.5f, (Timer) => OnLongPress( ScopedButton, Timer ) );
      }
    }
  }

  //-----------------------------------------------------------------------------
  public override void OnUGuiButtonEvent( EventTriggerType _EventType, Selectable _Button, string _Identifier )
  {
    base.OnUGuiButtonEvent( _EventType, _Button, _Identifier );
    
    // A drag means the player is scrolling, so the pending long press is cancelled and the release
    // that ends the drag is not handled as a tap.
    if (_EventType == EventTriggerType.Drag)
    {
      CDralaviaDebug.Log( "Disabled Long Press" );
      m_DoNotHandleReleasedEvent = true;
      
      // Only the latest stored timer is removed.
      CTimerManager.Instance.RemoveTimer( m_LongPressTimer );
    }
  }
  
  //-----------------------------------------------------------------------------
  public override void                OnUGuiButtonReleased( Selectable _Button, string _EventIdentifier )
  {
    base.OnUGuiButtonReleased( _Button, _EventIdentifier );
    
    CDralaviaDebug.Log( "Button Released" );
    // Releasing before the timer fires cancels the long press, so a short tap never opens the
    // action bar.
    CTimerManager.Instance.RemoveTimer( m_LongPressTimer );
    
    // The flag consumes exactly one release and is then reset, so the next tap is handled
    // normally.
    if (m_DoNotHandleReleasedEvent)
    {
      m_DoNotHandleReleasedEvent = false;
      return;
    }
    
    // Buttons with fixed identifiers are handled first; anything else is matched against the list
    // elements' buttons.
    if( _EventIdentifier == "btn_toggleFriendList" )
    {
			if (IsShowing)
			{
				Hide();
			}
			else
			{
				Show();
			}
    }
    else if( _EventIdentifier == "BtnBGClose" )
    {
      Hide();
    }
    else if( _EventIdentifier == "btn_friendaction_visit" )
    {
      // The visit and delete buttons belong to the action bar, so the target is its focused
      // element, or otherwise the element found above the button.
      CCMonoBehaviour.CGuiFriendElement elem = FindFocusedFriendElement( _Button );
      CGameLogic.currentInstance.VisitForeignGame( elem.Friend ); // Trigger visit friend action.

      if (IsFriendActionBarOpen())
      {
        m_FriendActionBar.Hide();
      }
    }
    else if( _EventIdentifier == "btn_friendaction_delete" )
    {
      CCMonoBehaviour.CGuiFriendElement elem = FindFocusedFriendElement( _Button );
      elem.ProcessRemoveFriend(); // Trigger remove/cancel friend action.

      if (IsFriendActionBarOpen())
      {
        m_FriendActionBar.Hide();
      }
    }
    else if( _EventIdentifier == "btn_friendaction_close" )
    {
      if (IsFriendActionBarOpen())
      {
        m_FriendActionBar.Hide();
      }
    }
    else if (_EventIdentifier == "tb_SEARCHFRIEND" || _EventIdentifier == "btn_SEARCHFRIEND")
    {
      // Search field and search button releases are consumed here so they do not fall through to
      // element matching.
      ;
    }
    else
    {
      // Releases on an element's own button run its tap action; the first matching element handles
      // it.
      foreach (var Element in m_Elements)
      {
        if (_Button == Element.Button)
        {
          HandleFriendElementPressed( Element );
          break;
        }
      }
    }
  }
  //-----------------------------------------------------------------------------
  private CCMonoBehaviour.CGuiFriendElement FindFocusedFriendElement( Selectable _button )
  {
    // While the action bar is open, its focused element wins over the button's own parent chain.
    if (IsFriendActionBarOpen())
    {
      return m_FriendActionBar.FocusedFriendElement;
    }

    // Otherwise the element is found by walking up from the button's GameObject through its
    // parents.
    return CUnityUtils.FindScriptInParent<CCMonoBehaviour.CGuiFriendElement>( _button.gameObject );
  }
  //-----------------------------------------------------------------------------
  private void HandleFriendElementPressed( CCMonoBehaviour.CGuiFriendElement _elem )
  {
    // A tap either closes an open action bar or runs the default action; for invite and rejected
    // elements it closes the bar and still runs the action.
    if (_elem.IsInviteElement)
    {// Handle activation of adding new friend.
      if (IsFriendActionBarOpen())
      {
        m_FriendActionBar.Hide();
      }

      // Anonymous users are sent to account linking before they can add friends.
      if( CUserInfoManager.Instance.IsAnonymous )
      {
        // Show link member account dialog
        Dralavia.Plugins.Alvario.CSollafenLinkAccountProcedureManager.Instance.ShowLinkAccountDialog(false);
      }
      else
      {
        // Show add friend subwindow
        CLogicManager.Instance.AddLogicExclusive<CGuiAddFriend>();
      }
    }
    else if (_elem.Friend.State == Friend.EState.FRIEND)
    {// Handle activation of friends:
      if (IsFriendActionBarOpen())
      {// Close action bar on opened bar.
        m_FriendActionBar.Hide();
      }
      else
      {// No action bar = do default action.
        // With no action bar open, tapping an accepted friend visits them at once.
        CGameLogic.currentInstance.VisitForeignGame( _elem.Friend ); // Trigger visit friend action.
      }
    }
    else if (_elem.Friend.State == Friend.EState.SENT_REQUEST)
    {// Handle activation of friend requests.
      if (IsFriendActionBarOpen())
      {// Close action bar on opened bar.
        m_FriendActionBar.Hide();
      }
      else
      {// No action bar = do default action.
        // With no action bar open, tapping a pending request runs the element's remove action,
        // which cancels the request.
        _elem.ProcessRemoveFriend();
      }
    }
    else if (_elem.Friend.State == Friend.EState.RECEIVED_REJECTION)
    {// Handle activation of friend request results:
      // A rejection info dialog shows with the friend's name as its description parameter, whether
      // or not a bar was open.
      if (IsFriendActionBarOpen())
      {// Close action bar on opened bar.
        m_FriendActionBar.Hide();
      }
      
      // The dialog is added as exclusive logic.
      CDialogParams dialogParams = new CDialogParams( "DialogRejectionInfo", 10000, 10013 );
      dialogParams.DescriptionLocaParams = new object[] { _elem.Friend.Name };
      
      CLogicManager.Instance.AddLogicExclusive<CDialog>( dialogParams );
    }
  }

  //! Show window where the player chooses how to respond to a friend request.
  private void OpenFriendRequestPopup( Friend _FriendRequest )
  {
    // Each request becomes a three-button dialog; the callback captures the request so the answer
    // applies to that friend's id.
    var multiChoiceDialogParams           = new CMultiChoiceDialogParams();
    multiChoiceDialogParams.m_DescLocaId  = 10010; // Description text locaId.
    multiChoiceDialogParams.m_TitleLocaId = 10000; // Title text locaId.

    // Add friend name.
    multiChoiceDialogParams.m_DescriptionLocaParams = new object[] { _FriendRequest.Name };

    multiChoiceDialogParams.m_Identifier   = "FriendRequestPopup";
    // Accept and reject wait for the server response before moving on, while later moves on at
    // once; any other button identifier ends the chain.
    multiChoiceDialogParams.DialogCallback = (_Identifier, _BtnIdentifier) => 
    {
      if (_BtnIdentifier == "BtnYes")
      { // Player wants to accept the friend request.
        CFriendManager.Instance.AcceptFriend( _FriendRequest.Id, OnAcceptFriendResponse );
      }
      else if (_BtnIdentifier == "BtnNo")
      { // Player wants to reject the friend request.
        CFriendManager.Instance.RejectFriend( _FriendRequest.Id, OnRejectFriendResponse );
      }
      else if (_BtnIdentifier == "BtnLater")
      { // Postpone this request and continue with the next one.
        ProcessNextFriendRequest();
      }
    };
    
    // Queued rather than opened directly, so request dialogs wait their turn behind other queued
    // logic.
    CLogicQueueManager.Instance.QueueLogic<CMultiChoiceDialog>( multiChoiceDialogParams );
  }
  
  //-----------------------------------------------------------------------------
  private void OnAcceptFriendResponse( CErrorResponse _response )
  {
    CDralaviaDebug.Log( "Received AcceptFriend response: " + _response );
    
    // A null response or error code 0 counts as success; otherwise an error dialog is queued with
    // the localization id for that code.
    if (_response != null && _response.errorCode != 0)
    {
      int localizationId = _response.GetErrorCodeLocaId();
      CDialogParams alertParams = new CDialogParams(
                                              "FriendAcceptError",
                                              10000,
                                              localizationId
                                            );

      CLogicQueueManager.Instance.QueueLogic<CDialog>( alertParams );
    }
    
    // Runs after an error as well, so one failed request does not stop the rest.
    ProcessNextFriendRequest(); // Continue processing any remaining friend actions.
  }

  //-----------------------------------------------------------------------------
  private void OnRejectFriendResponse( CErrorResponse _response )
  {
    CDralaviaDebug.Log( "Received RejectFriend response: " + _response );
    
    // Same handling as the accept response, with its own dialog identifier for reject errors.
    if (_response != null && _response.errorCode != 0)
    {
      int localizationId = _response.GetErrorCodeLocaId();
      CDialogParams alertParams = new CDialogParams(
                                              "FriendRejectError",
                                              10000,
                                              localizationId
                                            );
      
      CLogicQueueManager.Instance.QueueLogic<CDialog>( alertParams );
    }
    
    ProcessNextFriendRequest(); // Continue processing any remaining friend actions.
  }
}
