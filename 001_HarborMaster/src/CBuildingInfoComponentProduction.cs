/*
 * Shows a building's product production slots as a vertical list of selectors, plus a stock panel.
 * Init hides the selector template and creates and registers the stock component. It then clones
 * one selector per PRODUCTPRODUCER slot, pairing each slot with a producer by index, and lays the
 * selectors out sorted. LayoutProducers can be called again to re-sort, either snapping rows into
 * place or animating them; GetBuyStockButton and UpdateStock forward to the stock component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.Object;

public class CBuildingInfoComponentProduction : CBaseBuildingInfoComponent
{
  private CUGuiClippingMask m_clippingMask;
  private RectTransform m_selectorContainer;
  private GameObject m_selectorTemplate;
  private CGuiProductProductionSelector[] m_guiProductionSelectors;
  private CGuiProductStockComponent m_guiStockComponent;

  public override string categorySpriteId
  {
    get { return "Production"; }
  }
  /// <summary>
  /// get factory building
  /// </summary>
  public CEntityBuildingFactory FactoryBuilding
  {
    get
    {
      // Null when the building is not a factory, since the cast uses as.
      return building as CEntityBuildingFactory;
    }
  }
  /// <summary>
  /// init
  /// </summary>
  protected override void OnInitGuiElements()
  {
    m_clippingMask = FindTransform("ProductionClippingMask").GetComponent<CUGuiClippingMask>();
    m_selectorContainer = FindTransform("ProductionSelectorContainer");
    // The template stays in the hierarchy but inactive; every selector is cloned from it.
    m_selectorTemplate = FindTransform("ProductionSelector").gameObject;
    m_selectorTemplate.SetActive(false);

    m_guiStockComponent = new CGuiProductStockComponent();
    m_guiStockComponent.Parent = this;
    m_guiStockComponent.Init(GuiLogic, FindTransform("PanelStock"));
    GuiLogic.AddGuiComponent(m_guiStockComponent);

    CreateProductionSelectors();
  }
  /// <summary>
  /// deinit
  /// </summary>
  protected override void OnDeinitGuiElements()
  {
    base.OnDeinitGuiElements();
  }
  /// <summary>
  /// create selectors
  /// </summary>
  private void CreateProductionSelectors()
  {
    List<CSlotBase> allFactorySlots = building.GetSlots(CRTypes.ESlotType.PRODUCTPRODUCER);
    // Slots and producers are matched by list position, so the producer list must hold at least as
    // many entries as the slot list, in the same order.
    List<CBuildingResourceProductProducer> producers = building.GetProducers<CBuildingResourceProductProducer>();

    float selectorHeight;
    selectorHeight = m_selectorTemplate.GetComponent<RectTransform>().sizeDelta.y;

    int numSelectors = allFactorySlots.Count;
    m_guiProductionSelectors = new CGuiProductProductionSelector[numSelectors];
    for(int i = 0; i < numSelectors; ++i)
    {
      GameObject rawNewElement = (GameObject)Instantiate(m_selectorTemplate, new Vector3(-3000f, 0f, 0f), new Quaternion());
      CDralaviaDebug.Assert(rawNewElement != null, "ProductProductionSelector from template " + m_selectorTemplate.name + " could not be instantiated.");

      RectTransform newElementInfo = rawNewElement.GetComponent<RectTransform>();
      CDralaviaDebug.Assert(newElementInfo != null, "ProductProductionSelector needs a RectTransform");

      newElementInfo.SetParent(m_selectorContainer, false);
      newElementInfo.localScale = new Vector3(1.0f, 1.0f, 1.0f);
      // This unsorted position is overwritten straight away by LayoutProducers(true) below.
      newElementInfo.localPosition = new Vector3(0.0f, i * -selectorHeight, 0.0f);

      CGuiProductProductionSelector selector = new CGuiProductProductionSelector(producers[i], allFactorySlots[i]);
      selector.Parent = this;
      selector.Init(GuiLogic, newElementInfo);

      GuiLogic.AddGuiComponent(selector);
      m_guiProductionSelectors[i] = selector;
    }

    LayoutProducers(true);

    m_clippingMask.NeedsApply = true;
  }
  /// <summary>
  /// sort
  /// </summary>
  /// <returns></returns>
  public List<CGuiProductProductionSelector> SortedProductionSelectors()
  {
    List<CGuiProductProductionSelector> sortedGuiSlots = new List<CGuiProductProductionSelector>();
    foreach(CGuiProductProductionSelector slot in m_guiProductionSelectors)
    {
      sortedGuiSlots.Add(slot);
    }

    sortedGuiSlots.Sort(DefaultSortProductionSelectors);
    return sortedGuiSlots;
  }
  /// <summary>
  /// sort func
  /// </summary>
  /// <param name="_a"></param>
  /// <param name="_b"></param>
  /// <returns></returns>
  protected virtual int DefaultSortProductionSelectors(CGuiProductProductionSelector _a, CGuiProductProductionSelector _b)
  {
    // Slots buyable without level limit go last. Among the rest, claimable producers come first,
    // then running ones, then lower slot level, and slot UID breaks ties so equal slots keep a
    // fixed order. Example: a claimable level 3 slot sorts before a running level 1 slot.
    int reval = (_a.Slot.IsBuyableWithoutLevelLimit ? 1 : 0) - (_b.Slot.IsBuyableWithoutLevelLimit ? 1 : 0);
    if(0 != reval)
    {
      return reval;
    }
    reval = (_a.Producer.IsClaimable() ? 0 : 1) - (_b.Producer.IsClaimable() ? 0 : 1);
    if(0 != reval)
    {
      return reval;
    }
    reval = (_a.Producer.IsRunning ? 0 : 1) - (_b.Producer.IsRunning ? 0 : 1);
    if(0 != reval)
    {
      return reval;
    }
    reval = _a.Slot.Level - _b.Slot.Level;
    if(0 != reval)
    {
      return reval;
    }
    return _a.Slot.UID - _b.Slot.UID;
  }
  /// <summary>
  /// update layout
  /// </summary>
  /// <param name="_bImmediately"></param>
  public void LayoutProducers(bool _bImmediately)
  {
    List<CGuiProductProductionSelector> allProductionSelectors = SortedProductionSelectors();
    // An empty selector list leaves the layout untouched.
    if(allProductionSelectors == null || (allProductionSelectors != null && allProductionSelectors.Count <= 0))
    {
      return;
    }
    float selectorHeight = m_selectorTemplate.GetComponent<RectTransform>().sizeDelta.y;

    for(int i = 0; i < allProductionSelectors.Count; ++i)
    {
      CGuiProductProductionSelector element = allProductionSelectors[i];
      Vector3 newPos = new Vector3(0.0f, i * -selectorHeight, 0.0f);
      // Immediate mode kills any running tween on the row before setting its position, so an older
      // animation cannot move it afterwards; otherwise the row glides to its place over 0.75 s
      // with cubic easing. With a template height of 80 the third row goes to y -160.
      if(_bImmediately)
      {
        Holoville.HOTween.HOTween.Kill(element.RootElement);
        element.RootElement.localPosition = newPos;
      }
      else
      {
        Holoville.HOTween.HOTween.To(element.RootElement, 0.75f, new Holoville.HOTween.TweenParms()
          .Prop("localPosition", newPos)
          .Ease(Holoville.HOTween.EaseType.EaseInOutCubic)
        );
      }
    }
  }

  /// <summary>
  /// return a button
  /// </summary>
  /// <returns></returns>
  public Button GetBuyStockButton()
  {
    return m_guiStockComponent.GetBuyStockButton();
  }
  /// <summary>
  /// update
  /// </summary>
  public void UpdateStock()
  {
    m_guiStockComponent.UpdateStock();
  }
};
