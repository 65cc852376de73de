/*
 * Base for slot tabs: a subclass names a gui slot type, and that type's SlotType attribute picks
 * which slots of the building's slot manager are shown. Init finds the hidden row template and the
 * scroll content, clones one row per defined slot, registers each row with the gui logic and lays
 * them out sorted, sizing the content to fit. Quicklink flags set before init mark at most one
 * matching row each. ClearGuiSlotList undoes AddGuiSlot by detaching, unregistering and destroying
 * every row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.Object;

public abstract class CBuildingInfoComponentSlotsBase : CBaseBuildingInfoComponent
{
  /// <summary>
  /// Set through SetQuicklinkBuySlot and consumed during init by the first slot whose GuiState is
  /// 3; it is read only during init.
  /// </summary>
  private bool m_bDoQuicklinkBuySlot = false;
  private bool m_bDoQuicklinkOverjumpAction = false;
  public RectTransform m_slotTemplate;
  private ScrollRect m_scrollRect;
  public RectTransform m_scrollContent;
  public abstract Type GuiSlotType { get; }
  public List<CGuiSlotBase> m_guiSlots = new List<CGuiSlotBase>();

  public void SetQuicklinkBuySlot()
  {
    m_bDoQuicklinkBuySlot = true;
  }

  public void SetQuicklinkOverjumpAction()
  {
    m_bDoQuicklinkOverjumpAction = true;
  }

  protected override void OnInitGuiElements()
  {
    base.OnInitGuiElements();

    SetObjects();
    CSlotManager slotManager = building.GetSlotManager();
    if(GuiSlotType == null)
    {
      CDralaviaDebug.LogError("FIXME: GuiSlotType not implemented for " + GetType().Name);
    }
    else
    {
      object[] attr = GuiSlotType.GetCustomAttributes(typeof(SlotTypeAttribute), false);
      CDralaviaDebug.Assert(attr != null, GuiSlotType.Name + " is missing [SlotType] Attribute");
      // Only the first SlotType attribute is read; its slot type selects which defined slots get
      // rows.
      SlotTypeAttribute slotType = (SlotTypeAttribute)attr[0];
      CRTypes.ESlotType type = slotType.SlotType;

      int numSlots = slotManager.GetNumDefinedSlots(type);
      for(int NumSlotsIdx = 0; NumSlotsIdx < numSlots; ++NumSlotsIdx)
      {
        CSlotBase target = slotManager.GetDefinedSlot(type, NumSlotsIdx);
        CGuiSlotBase guiSlot = CreateGuiSlotFromTemplate(NumSlotsIdx, target);

        AddGuiSlot(guiSlot);
        // Clearing the flag after the first hit means only one row gets the quicklink, even if
        // several slots share that state.
        if(m_bDoQuicklinkBuySlot && guiSlot.GuiState == 3)
        {
          guiSlot.QuicklinkBuySlot = true;
          m_bDoQuicklinkBuySlot = false;
        }
        if(m_bDoQuicklinkOverjumpAction && guiSlot.GuiState == 2)
        {
          guiSlot.QuicklinkOverjumpAction = true;
          m_bDoQuicklinkOverjumpAction = false;
        }
      }

      LayoutSlotList(true);
    }
  }
  /// <summary>
  /// set obj
  /// </summary>
  public void SetObjects()
  {
    m_slotTemplate = FindTransform("ScrollEntry");
    m_slotTemplate.gameObject.SetActive(false);

    m_scrollRect = FindElement<ScrollRect>("ScrollElements");
    m_scrollContent = FindTransform("Content");
  }

  public void AddGuiSlot(CGuiSlotBase _guiSlot)
  {
    GuiLogic.AddGuiComponent(_guiSlot);
    _guiSlot.RootElement.SetParent(m_scrollContent, false);
    _guiSlot.RootElement.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    _guiSlot.RootElement.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
    m_guiSlots.Add(_guiSlot);
  }

  public void ClearGuiSlotList()
  {
    for(int i = 0; i < m_guiSlots.Count; ++i)
    {
      m_guiSlots[i].Parent = null;
      GuiLogic.RemoveGuiComponent(m_guiSlots[i]);
      Destroy(m_guiSlots[i].RootElement.gameObject);
    }
    m_guiSlots.Clear();
  }

  private List<CGuiSlotBase> SortedSlotList()
  {
    List<CGuiSlotBase> sortedGuiSlots = new List<CGuiSlotBase>();
    foreach(CGuiSlotBase slot in m_guiSlots)
    {
      sortedGuiSlots.Add(slot);
    }

    sortedGuiSlots.Sort(DefaultSortSlot);
    return sortedGuiSlots;
  }

  protected virtual int DefaultSortSlot(CGuiSlotBase _a, CGuiSlotBase _b)
  {
    // Slots buyable without level limit go last, used slots come before free ones, then lower
    // level comes first, and slot index breaks ties. Example: a used level 2 slot sorts before a
    // free level 1 slot.
    int reval = (_a.SlotData.IsBuyableWithoutLevelLimit ? 1 : 0) - (_b.SlotData.IsBuyableWithoutLevelLimit ? 1 : 0);
    if(0 != reval)
    {
      return reval;
    }
    reval = (_a.SlotData.IsUsed ? 0 : 1) - (_b.SlotData.IsUsed ? 0 : 1);
    if(0 != reval)
    {
      return reval;
    }
    reval = _a.SlotData.Level - _b.SlotData.Level;
    if(0 != reval)
    {
      return reval;
    }
    return _a.SlotIdx - _b.SlotIdx;
  }

  public virtual void LayoutSlotList(bool _bImmediately)
  {
    float slotHeight;
    slotHeight = m_slotTemplate.sizeDelta.y;

    List<CGuiSlotBase> sortedGuiSlots = SortedSlotList();
    // If sorting returns nothing, the unsorted list is used; both are empty then, so the content
    // height becomes zero.
    if(sortedGuiSlots == null || (sortedGuiSlots != null && sortedGuiSlots.Count <= 0))
    {
      sortedGuiSlots = m_guiSlots;
    }

    for(int i = 0; i < sortedGuiSlots.Count; ++i)
    {
      CGuiSlotBase slot = sortedGuiSlots[i];
      Vector3 newPos = new Vector3(0.0f, i * -slotHeight);
      if(_bImmediately)
      {
        // Immediate mode kills any running tween first so it cannot move the row afterwards;
        // otherwise the row glides to its place over 0.75 s. Rows stack downward: with a template
        // 60 high, the fourth row lands at y -180.
        Holoville.HOTween.HOTween.Kill(slot.RootElement);
        slot.RootElement.localPosition = newPos;
      }
      else
      {
        Holoville.HOTween.HOTween.To(slot.RootElement, 0.75f, new Holoville.HOTween.TweenParms()
          .Prop("localPosition", newPos)
          .Ease(Holoville.HOTween.EaseType.EaseInOutCubic)
        );
      }
    }

    float height = sortedGuiSlots.Count * slotHeight;
    m_scrollContent.sizeDelta = new Vector2(m_slotTemplate.sizeDelta.x, height);
  }

  public CGuiSlotBase CreateGuiSlotFromTemplate(int _idx, CSlotBase _slotData)
  {
    GameObject rawNewElement = (GameObject)Instantiate(m_slotTemplate.gameObject, new Vector3(-3000f, 0f, 0f), new Quaternion());
    CDralaviaDebug.Assert(rawNewElement != null, "Element from template " + m_slotTemplate.name + " could not be instantiated.");

    RectTransform newElementInfo = rawNewElement.GetComponent<RectTransform>();
    CDralaviaDebug.Assert(newElementInfo != null, "Element from template " + m_slotTemplate.name + " is missing a RectTransform.");

    // The slot class needs a public parameterless constructor and must derive from CGuiSlotBase,
    // or the as cast yields null.
    CGuiSlotBase guiSlot = Activator.CreateInstance(GuiSlotType) as CGuiSlotBase;
    guiSlot.SlotIdx = _idx;
    guiSlot.SlotData = _slotData;
    guiSlot.Parent = this;
    guiSlot.Init(GuiLogic, newElementInfo);

    return guiSlot;
  }
}
