/*
 * Builds and maintains a scrolling list of quest entries, each cloned from one of the hidden
 * templates found when the GUI elements are initialised. Adding or removing an entry marks the
 * list dirty. The next OnUpdate then sorts the entries, stacks them at the main template's height,
 * resizes the content and refreshes the scroll arrows. Every OnUpdate also re-selects the entry at
 * the stored index in the EventSystem, and moves the scroll position while an arrow is held. Arrow
 * presses arrive through OnUGuiEvent, and releases inside an entry are forwarded to
 * delegateQuestButtonPressed. The other members use elements found in OnInitGuiElements, so that
 * method must run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Per-entry state read by CQuestListComponent: Quest and ButtonType for lookup and sorting,
/// RootTransform for placement and destruction, and Buttons for selection and callback setup. Init
/// and Deinit are empty hooks. The list calls Deinit when an entry is removed and when the GUI is
/// torn down.
/// </summary>
public abstract class CQuestListButtonBase : MonoBehaviour
{
  private EQuestListButtonType m_ButtonType;
  private CQuest m_Quest;
  private UnityEngine.RectTransform m_rootTransform;
  private List<Button> m_Buttons;
  private ScrollRect m_ParentScrollRect;

  public EQuestListButtonType ButtonType
  {
    get { return m_ButtonType; }
    set { m_ButtonType = value; }
  }

  public CQuest Quest
  {
    get { return m_Quest; }
    set { m_Quest = value; }
  }

  public RectTransform RootTransform
  {
    get { return m_rootTransform; }
    set { m_rootTransform = value; }
  }

  public List<Button> Buttons
  {
    get { return m_Buttons; }
    set { m_Buttons = value; }
  }

  public ScrollRect ParentScrollRect
  {
    get { return m_ParentScrollRect; }
    set { m_ParentScrollRect = value; }
  }

  public virtual void Init()
  {}
  public virtual void Deinit()
  {}

  public virtual void HandleButtonPressed()
  {}
}

public class CQuestListComponent : CGuiLogicComponent
{
  private RectTransform m_tutorialQuestButtonTemplate;
  private RectTransform m_mainQuestButtonTemplate;
  private RectTransform m_sideQuestButtonTemplate;
  private RectTransform m_timerQuestButtonTemplate;
  private ScrollRect m_questScrollRect;
  private RectTransform m_questListContent;
  private List<CQuestListButtonBase> m_questListButtons = new List<CQuestListButtonBase>();
  private Button m_btnArrowUp;
  private Button m_btnArrowDown;
  /// <summary>
  /// Set while the matching arrow is pressed, and cleared when that arrow is hidden, so a hidden
  /// arrow cannot keep scrolling.
  /// </summary>
  private bool m_bBtnDownIsDown;
  private bool m_bBtnUpIsDown;
  private bool m_bQuestListDirty;
  /// <summary>
  /// Index into m_questListButtons that OnUpdate re-applies while it is below Count. Sorting and
  /// removal leave it unchanged, so it can then refer to a different entry.
  /// </summary>
  private int m_SelectedIndex;

  public CDralaviaGenericDelegate<Action<CQuestListButtonBase>> delegateQuestButtonPressed;

  protected override void OnInitGuiElements()
  {
    m_questListContent = FindTransform("Content");
    m_questScrollRect = FindElement<ScrollRect>("ScrollElements");
    // A sensitivity of 0 stops scroll-wheel input, leaving the arrows and dragging to move the
    // list.
    m_questScrollRect.scrollSensitivity = 0f;
    m_mainQuestButtonTemplate = FindTransform("HauptQuest");
    // Templates are hidden so that only their clones, which AddQuestListButton activates, appear
    // in the list.
    m_mainQuestButtonTemplate.gameObject.SetActive(false);
    m_sideQuestButtonTemplate = FindTransform("NebenQuest");
    m_sideQuestButtonTemplate.gameObject.SetActive(false);
    m_timerQuestButtonTemplate = FindTransform("TimerQuest");
    m_timerQuestButtonTemplate.gameObject.SetActive(false);
    m_tutorialQuestButtonTemplate = FindTransform("TutorialQuest");
    m_tutorialQuestButtonTemplate.gameObject.SetActive(false);
    m_btnArrowUp = FindElement<Button>("ARROWup");
    m_btnArrowUp.gameObject.SetActive(false);
    // The arrows get trigger events so that OnUGuiEvent receives the pointer events that start and
    // stop hold-to-scroll.
    GuiLogic.GuiScreens[0].AddTriggerEvents(m_btnArrowUp, CUGuiInput.EUGuiEvents.ENGUI_BUTTON_DOWN);
    m_btnArrowDown = FindElement<Button>("ARROWdown");
    m_btnArrowDown.gameObject.SetActive(false);
    GuiLogic.GuiScreens[0].AddTriggerEvents(m_btnArrowDown, CUGuiInput.EUGuiEvents.ENGUI_BUTTON_DOWN);

    m_questScrollRect.onValueChanged.AddListener(OnScrollRectValueChanged);
    UpdateNavigationArrows(m_questScrollRect.verticalNormalizedPosition);
  }

  protected override void OnDeinitGuiElements()
  {
    base.OnDeinitGuiElements();
    foreach (var questButton in m_questListButtons)
    {
      questButton.Deinit();
    }
  }

  public int NumQuestListButtons
  {
    get { return m_questListButtons.Count; }
  }

  /// <summary>
  /// Matches by reference; if the entry is not in the list, nothing changes.
  /// </summary>
  public void SelectQuestListButton(CQuestListButtonBase button)
  {
    for (int index = 0; index < m_questListButtons.Count; ++index)
    {
      if (m_questListButtons[index] == button)
      {
        SelectQuestListButton(index);
        return;
      }
    }
  }


  /// <summary>
  /// An index outside the list throws from the List indexer. Each active and enabled child button
  /// is selected in turn, so the last one in Buttons ends up selected.
  /// </summary>
  public void SelectQuestListButton(int _idx)
  {
    m_SelectedIndex = _idx;

    CQuestListButtonBase currentButton = GetQuestListButton(_idx);
    foreach (var button in currentButton.Buttons)
    {
      if (button.isActiveAndEnabled)
      {
        EventSystem.current.SetSelectedGameObject(button.gameObject);
      }
    }
  }

  public CQuestListButtonBase GetQuestListButton(int _idx)
  {
    return m_questListButtons[_idx];
  }

  public void AddQuestButton(CQuest _quest, bool _isNew)
  {
    CDralaviaDebug.Assert(_quest.HasState, "Cannot add quest button for quest with no state node.");

    CCMonoBehaviour.CQuestButton newButton = CreateQuestButton(_quest);
    AddQuestListButton(newButton);

    if (_isNew)
    {
      // Only newly reported quests play the fly-in; restored entries appear in place.
      newButton.FlyIn();
    }
  }

  private void AddQuestListButton(CQuestListButtonBase _button)
  {
    // Passing false keeps the clone's local values, so it stays at x = -3000 from
    // CreateQuestButton until the next LayoutQuestList places it.
    _button.RootTransform.SetParent(m_questListContent.transform, false);

    _button.ParentScrollRect = m_questScrollRect;

    _button.RootTransform.gameObject.SetActive(true);
    foreach (var sel in _button.Buttons)
    {
      GuiLogic.GuiScreens[0].SetupCallbackReceiver(sel);
    }

    m_questListButtons.Add(_button);

    m_bQuestListDirty = true;
    // A CUGuiClippingMask must exist above the entry. It is flagged so the mask is re-applied with
    // the new child included.
    CUGuiClippingMask clippingMask = _button.RootTransform.GetComponentInParent<CUGuiClippingMask>();
    clippingMask.NeedsApply = true;
  }

  /// <summary>
  /// An entry matches when its quest is the same object and its type contains every bit of
  /// _filterType. A filter of 0 therefore matches every entry of that quest, because HasFlag(0) is
  /// true.
  /// </summary>
  private List<CQuestListButtonBase> FindQuestListButtons(CQuest _quest, EQuestListButtonType _filterType)
  {
    List<CQuestListButtonBase> ret = new List<CQuestListButtonBase>();
    for (int index = 0; index < m_questListButtons.Count; ++index)
    {
      var button = m_questListButtons[index];
      if (button.Quest == _quest && button.ButtonType.HasFlag(_filterType))
      {
        ret.Add(button);
      }
    }
    return ret;
  }
  public void RemoveAllQuestListButtons(CQuest _quest, EQuestListButtonType _filterType)
  {
    // Matches are collected into a separate list first, because RemoveQuestListButton removes from
    // m_questListButtons, which cannot change while it is being enumerated.
    List<CQuestListButtonBase> buttons = FindQuestListButtons(_quest, _filterType);
    foreach (CQuestListButtonBase button in buttons)
    {
      RemoveQuestListButton(button);
    }
  }

  private void RemoveQuestListButton(CQuestListButtonBase _button)
  {
    _button.Deinit();

    m_questListButtons.Remove(_button);

    m_bQuestListDirty = true;
    // Unity defers Destroy until the end of the frame. Detaching and deactivating first takes the
    // entry out of the content and out of view at once.
    _button.RootTransform.SetParent(null);
    _button.RootTransform.gameObject.SetActive(false);
    UnityEngine.Object.Destroy(_button.RootTransform.gameObject);
  }

  private CCMonoBehaviour.CQuestButton CreateQuestButton(CQuest _quest)
  {
    RectTransform template;
    // The tutorial check comes first, so a quest that is both tutorial and main gets the tutorial
    // template. Any other quest gets the side template.
    if (CQuestManager.Instance.IsTutorialQuest(_quest.uid))
    {
      template = m_tutorialQuestButtonTemplate;
    }
    else if (CQuestManager.Instance.IsMainQuest(_quest.uid))
    {
      template = m_mainQuestButtonTemplate;
    }
    else
    {
      template = m_sideQuestButtonTemplate;
    }

    // The clone is created off to the side at world x = -3000 and is never shown there once layout
    // positions it.
    GameObject newButton = (GameObject)UnityEngine.Object.Instantiate(template.gameObject, new Vector3(-3000f, 0f, 0f), new Quaternion());
    CDralaviaDebug.Assert(newButton != null, "QuestButton template could not be instantiated.");
    CCMonoBehaviour.CQuestButton button = newButton.GetComponent<CCMonoBehaviour.CQuestButton>();
    CDralaviaDebug.Assert(button != null, "QuestButton Template missing a CQuestButton component.");

    button.Quest = _quest;
    newButton.name =  "QuestButton_" + CQuestManager.Instance.GetQuestName(_quest.uid);

    button.Init();

    return button;
  }

  public override void OnUpdate()
  {
    if (m_bQuestListDirty)
    {
      LayoutQuestList();
    }

    // Re-applying the selection every frame puts focus back on the stored entry if something else
    // took it. The bounds check skips this when the list is empty or the index is past the end.
    if (m_questListButtons != null && m_questListButtons.Count > 0 && m_SelectedIndex < m_questListButtons.Count)
    {
      CQuestListButtonBase currentButton = GetQuestListButton(m_SelectedIndex);
      foreach (var button in currentButton.Buttons)
      {
        if (button.isActiveAndEnabled)
        {
          EventSystem.current.SetSelectedGameObject(button.gameObject);
        }
      }
    }

    if (m_bBtnUpIsDown)
    {
      if (m_questScrollRect.verticalNormalizedPosition < 1f)
      {
        // Each frame moves 0.005 of the scroll range, so a full sweep from 0 to 1 takes 200
        // frames. If both arrows are flagged, up wins.
        m_questScrollRect.verticalNormalizedPosition += 5.0f*0.001f;
      }
    }
    else if (m_bBtnDownIsDown)
    {
      if (m_questScrollRect.verticalNormalizedPosition > 0f)
      {
        m_questScrollRect.verticalNormalizedPosition -= 5.0f * 0.001f;
      }
    }
  }

  private void OnScrollRectValueChanged(Vector2 _position)
  {
    UpdateNavigationArrows(_position.y);
  }

  public void Sort()
  {
    m_questListButtons.Sort(SortQuestList);
  }

  private void LayoutQuestList()
  {
    Sort();

    float dy;
    Vector2 size1 =
m_mainQuestButtonTemplate.GetComponent<RectTransform>().sizeDelta;
    // Every row uses the main template's height. With a height of 80, the entry at index 2 is
    // placed at y = -160.
    dy = size1.y;

    int idx;
    for (idx = 0; idx < m_questListButtons.Count; ++idx)
    {
      CQuestListButtonBase button = m_questListButtons[idx];

      button.RootTransform.localScale = new Vector3(1f, 1f, 1f);
      button.RootTransform.localPosition = new Vector3(0f, idx * -dy, m_mainQuestButtonTemplate.transform.localPosition.z);
    }

    // The content height is count times row height, for example 5 × 80 = 400. The arrows are
    // re-evaluated after this, so they see the new height.
    float dh = m_questListButtons.Count * dy;
    RectTransform content = m_questListContent.GetComponent<RectTransform>();
    content.sizeDelta = new Vector2(content.sizeDelta.x, dh);

    UpdateNavigationArrows(m_questScrollRect.verticalNormalizedPosition);

    CUGuiClippingMask clippingMask = m_questScrollRect.GetComponent<CUGuiClippingMask>();
    clippingMask.NeedsApply = true;
    m_bQuestListDirty = false;
  }

  /// <summary>
  /// Orders entries with collectable rewards first, then main quests, then by ascending uid. For
  /// example, if _a is collectable and _b is not, 0 - 1 = -1 puts _a first.
  /// </summary>
  private int SortQuestList(CQuestListButtonBase _a, CQuestListButtonBase _b)
  {
    int convToInt = (System.Convert.ToInt32(_b.Quest.IsRewardCollectable) - System.Convert.ToInt32(_a.Quest.IsRewardCollectable));
    if (convToInt != 0)
    {
      return convToInt;
    }

    bool isAMain = CQuestManager.Instance.IsMainQuest(_a.Quest.uid);
    bool isBMain = CQuestManager.Instance.IsMainQuest(_b.Quest.uid);
    convToInt = (System.Convert.ToInt32(isBMain) - System.Convert.ToInt32(isAMain));
    if (convToInt != 0)
    {
      return convToInt;
    }

    convToInt = _a.Quest.uid - _b.Quest.uid;
    
    return convToInt;
  }

  /// <summary>
  /// Arrows appear only when the content is taller than the scroll view. Down shows while the
  /// position is above 0 (the bottom), and up shows while it is below 1 (the top). Vertical
  /// scrolling is disabled when everything fits.
  /// </summary>
  private void UpdateNavigationArrows(float _scrollPct)
  {
    bool needsArrows;
    Vector2 size = m_questListContent.sizeDelta;
    needsArrows = size.y > m_questScrollRect.GetComponent<RectTransform>().sizeDelta.y;

    bool showArrowDown = needsArrows && _scrollPct > 0f;
    bool showArrowUp = needsArrows && _scrollPct < 1f;

    m_btnArrowDown.gameObject.SetActive(showArrowDown);
    m_btnArrowUp.gameObject.SetActive(showArrowUp);

    if (!showArrowDown)
    {
      m_bBtnDownIsDown = false;
    }
    if (!showArrowUp)
    {
      m_bBtnUpIsDown = false;
    }

    m_questScrollRect.vertical = needsArrows;
  }

  public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
  {
    base.OnUGuiButtonReleased(_Button, _EventIdentifier);

    // Walks up from the released selectable to its entry; releases outside any entry, or with no
    // valid delegate, are ignored.
    CQuestListButtonBase button = _Button.gameObject.FindScriptInParent<CQuestListButtonBase>();
    if (button != null && delegateQuestButtonPressed != null && delegateQuestButtonPressed.Valid)
    {
      delegateQuestButtonPressed.Invoke(button);
    }
  }

  public override void OnUGuiEvent(EventTriggerType _EventType, Selectable _Button)
  {
    base.OnUGuiEvent(_EventType, _Button);

    // Arrows are identified by the GameObject names looked up in OnInitGuiElements. Any event
    // other than PointerDown, such as PointerUp, clears the held flag.
    if (_Button.name == "ARROWdown")
    {
      m_bBtnDownIsDown = (_EventType == EventTriggerType.PointerDown);
    }
    else if (_Button.name == "ARROWup")
    {
      m_bBtnUpIsDown = (_EventType == EventTriggerType.PointerDown);
    }
  }
}
