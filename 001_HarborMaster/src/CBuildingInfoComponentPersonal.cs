/*
 * Lists every staff entity in a scrolling panel, with an extra buy entry. At init it clones a
 * hidden row template once per CEntityPersonal and once with no entity, registers each row with
 * the gui logic, sorts the rows and stacks them top to bottom. The static
 * CEntityPersonal.DisableTaskHandling flag is raised at init and lowered at deinit, so the two
 * calls must stay paired. Releasing the buy button closes the building menu and opens the personal
 * shop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.Object;

public class CBuildingInfoComponentPersonal : CBaseBuildingInfoComponent
{
  private RectTransform m_slotTemplate;
  private ScrollRect m_scrollRect;
  private RectTransform m_scrollContent;
  private List<CGuiPersonalElement> m_listElements = new List<CGuiPersonalElement>();

  public override string categorySpriteId
  {
    get { return "Personal"; }
  }

  /// <summary>
  /// init
  /// </summary>
  protected override void OnInitGuiElements()
  {
    CEntityPersonal.DisableTaskHandling = true;
    base.OnInitGuiElements();
    
    m_slotTemplate = FindTransform("ScrollEntry", true);
    m_slotTemplate.gameObject.SetActive(false);

    m_scrollRect = FindElement<ScrollRect>("ScrollElements", true);
    m_scrollContent = FindTransform("Content");

    CreatePersonalElementList();
  }
  /// <summary>
  /// deinit
  /// </summary>
  protected override void OnDeinitGuiElements()
  {
    base.OnDeinitGuiElements();

    CEntityPersonal.DisableTaskHandling = false;
  }
  /// <summary>
  /// create element list
  /// </summary>
  private void CreatePersonalElementList()
  {
    // The row list is built here, from init, and not on each activation.
    List<CEntityPersonal> allPerson = CEntityManager.Instance.GetAllEntitiesOfType<CEntityPersonal>();
    int i = 0;
    CGuiPersonalElement guiSlot;
    for(; i < allPerson.Count; ++i)
    {
      guiSlot = CreatePersonalElementFromTemplate(i, allPerson[i]);
      
      AddPersonalElement(guiSlot);
    }

    // The row with a null entity is the buy entry; the sort places it after all staff rows.
    guiSlot = CreatePersonalElementFromTemplate(++i, null);
    AddPersonalElement(guiSlot);

    m_listElements.Sort(SortPersonalElements);    
    LayoutElementList();
  }
  /// <summary>
  /// sort func
  /// </summary>
  /// <param name="_a"></param>
  /// <param name="_b"></param>
  /// <returns></returns>
  private int SortPersonalElements(CGuiPersonalElement _a, CGuiPersonalElement _b)
  {
    // Rows without an entity sort after rows with one; two rows that both have entities are then
    // ordered by remaining lifetime.
    int aIsBuyMark = (_a.EntityPersonal != null) ? 0 : 1;
    int bIsBuyMark = (_b.EntityPersonal != null) ? 0 : 1;
    int reval = aIsBuyMark - bIsBuyMark;
    if(0 != reval)
    {
      return reval;
    }

    CPersonalLifetimeProducer ProducerA = _a.EntityPersonal.GetProducer<CPersonalLifetimeProducer>();
    CPersonalLifetimeProducer ProducerB = _b.EntityPersonal.GetProducer<CPersonalLifetimeProducer>();

    // A producer that is not running counts as zero seconds, and negative remaining times are
    // clamped to zero, so such staff sort first; with 120 s left for A and 30 s for B the result
    // is 90, and B comes first.
    STimeSpan SecA = new STimeSpan(0);
    if(ProducerA.IsRunning)
    {
      SecA = ProducerA.GetTimeRemain();
    }

    STimeSpan SecB = new STimeSpan(0);
    if(ProducerB.IsRunning)
    {
      SecB = ProducerB.GetTimeRemain();
    }
    int secA = Math.Max(SecA.SecondsTotal, 0);
    int secB = Math.Max(SecB.SecondsTotal, 0);
    return secA - secB;
  }
  /// <summary>
  /// add method
  /// </summary>
  /// <param name="_guiSlot"></param>
  private void AddPersonalElement(CGuiPersonalElement _guiSlot)
  {
    GuiLogic.AddGuiComponent(_guiSlot);
    _guiSlot.RootElement.SetParent(m_scrollContent, false);
    // Scale and position are reset after reparenting so the clone drops the transform it was
    // instantiated with; LayoutElementList sets the final position.
    _guiSlot.RootElement.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    _guiSlot.RootElement.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
    m_listElements.Add(_guiSlot);
  }
  /// <summary>
  /// move
  /// </summary>
  private void LayoutElementList()
  {
    // Each row is placed one template height below the previous one: with a height of 60 the third
    // row sits at y -120, and the content is sized to count times height so the scroll range fits
    // all rows.
    float slotHeight = m_slotTemplate.sizeDelta.y;

    for(int i = 0; i < m_listElements.Count; ++i)
    {
      CGuiPersonalElement guiSlot = m_listElements[i];
      guiSlot.RootElement.localPosition = new Vector3(0, i * -slotHeight);
    }
    float height = m_listElements.Count * slotHeight;
    m_scrollContent.sizeDelta = new Vector2(m_slotTemplate.sizeDelta.x, height); 
  }
  /// <summary>
  /// init
  /// </summary>
  /// <param name="_idx"></param>
  /// <param name="_slotData"></param>
  /// <returns></returns>
  private CGuiPersonalElement CreatePersonalElementFromTemplate(int _idx, CEntityPersonal _slotData)
  {
    GameObject rawNewElement = (GameObject)Instantiate(m_slotTemplate.gameObject, new Vector3(-3000f, 0f, 0f), new Quaternion());
    CDralaviaDebug.Assert(rawNewElement != null, "Element from template " + m_slotTemplate.name + " could not be instantiated.");

    RectTransform newElementInfo = rawNewElement.GetComponent<RectTransform>();
    CDralaviaDebug.Assert(newElementInfo != null, "Element from template " + m_slotTemplate.name + " is missing a RectTransform.");

    CGuiPersonalElement guiSlot = new CGuiPersonalElement();
    guiSlot.SlotIdx = _idx;
    guiSlot.EntityPersonal = _slotData;
    guiSlot.Parent = this;
    guiSlot.Init(GuiLogic, newElementInfo);

    return guiSlot;
  }
  /// <summary>
  /// callback
  /// </summary>
  /// <param name="_Button"></param>
  /// <param name="_EventIdentifier"></param>
  public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
  {
    base.OnUGuiButtonReleased(_Button, _EventIdentifier);
    if(_EventIdentifier == "btn_Buy")
    {
      buildingInfoMenu.CloseSelf();

      CCombinedGuiParams guiParams = new CCombinedGuiParams();
      guiParams.InitOpenPersonalShop();
      CCombinedGui.OpenCombinedGui(guiParams);
    }
  }
}
