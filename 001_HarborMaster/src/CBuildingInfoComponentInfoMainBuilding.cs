/*
 * Fills the main building's info tab with the absolute prestige value and a prestige ratio panel.
 * The ratio component is configured in the constructor, then bound to its panel and registered
 * with the gui logic at init. This class refreshes it on each activation, since automatic change
 * tracking is switched off.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CBuildingInfoComponentInfoMainBuilding : CBaseBuildingInfoComponent
{
  private CPrestigeRatioComponent m_PrestigeRatio;
  private GameObject m_PrestigeRoot;
  private Text m_txtPrestigeValueLevel;
  private Text m_txtPrestigescore;

  /// <summary>
  /// constructor
  /// </summary>
  public CBuildingInfoComponentInfoMainBuilding() : base()
  {
    m_PrestigeRatio = new CPrestigeRatioComponent();
    m_PrestigeRatio.Horizontal = true;
    m_PrestigeRatio.Inverted = true;
    // With automatic tracing off, the ratio updates only when UpdateDataToUI calls TraceChange.
    m_PrestigeRatio.AutoTraceChange = false;
  }
  /// <summary>
  /// category comes from here
  /// </summary>
  public override string categorySpriteId
  {
    get { return "Info"; }
  }
  /// <summary>
  /// init func
  /// </summary>
  protected override void OnInitGuiElements()
  {
    if(m_PrestigeRatio != null)
    {
      m_PrestigeRatio.Init(GuiLogic, FindTransform("Panel_PrestigeRatio"), true, false);
      m_PrestigeRatio.Active = !CQuestTriggers.Instance.CheckTriggered("ShowGUI\\HidePrestige");
      GuiLogic.AddGuiComponent(m_PrestigeRatio);
    }
    m_PrestigeRoot = FindElement<Image>("icon_Prestige").gameObject;
    m_txtPrestigeValueLevel = FindElement<Text>("txt_nextLVL");
    m_txtPrestigescore = FindElement<Text>("txt_prestigescore");
  }
  /// <summary>
  /// update
  /// </summary>
  protected override void OnActivate()
  {
    base.OnActivate();
    UpdateDataToUI();
  }
  /// <summary>
  /// update
  /// </summary>
  private void UpdateDataToUI()
  {
    int iPrestige = CStaticDataManager.Instance.GetGuestGenerationTable().GetPrestigeAbsolutValue();
    m_txtPrestigeValueLevel.text = CDralaviaLocaManager.GetInstance().Get(21011, iPrestige);
    // A prestige of zero or less hides both prestige texts; any positive value shows them again.
    if(iPrestige <= 0 && m_txtPrestigeValueLevel != null)
    {
      m_txtPrestigeValueLevel.enabled = false;
      m_txtPrestigescore.enabled = false;
    }
    else
    {
      m_txtPrestigeValueLevel.enabled = true;
      m_txtPrestigescore.enabled = true;
    }

    // The prestige icon follows the hide-prestige quest trigger on every activation, while the
    // ratio panel's Active flag is set only once at init.
    if(m_PrestigeRatio.IsInitialized)
    {
      bool bShowPrestige = !CQuestTriggers.Instance.CheckTriggered("ShowGUI\\HidePrestige");
      m_PrestigeRoot.SetActive(bShowPrestige);
      if(bShowPrestige)
      {
        m_PrestigeRatio.TraceChange();
      }
    }
  }
}
