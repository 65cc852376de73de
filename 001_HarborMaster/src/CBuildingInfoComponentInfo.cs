/*
 * Fills the info tab with the building's prestige level, its progress toward the next level, and
 * bonus texts for the current and next level. Init finds the widgets, wires the parts shop button
 * and hides both bonus labels. Each activation then recomputes level and bonus from the building's
 * parts, so the values shown follow any change made while the menu was closed.
 */
using UnityEngine;
using UnityEngine.UI;

public class CBuildingInfoComponentInfo : CBaseBuildingInfoComponent
{
  private Text m_txtPrestigeLevel;
  private Text m_txtPrestigeValueLevel;

  private GameObject m_TextCurDesc;
  private Text m_TextCur;
  private GameObject m_TextNxtDesc;
  private Text m_TextNxt;

  private CUGuiProgressBarBase m_PrestigeProgressBar;

  public override string categorySpriteId
  {
    get { return "Info"; }
  }
  /// <summary>
  /// init func
  /// </summary>
  protected override void OnInitGuiElements()
  {
    //school
    Button buttonChooseParts = FindElement<Button>("btn_School");
    buttonChooseParts.onClick.AddListener(OnPartsShopClicked);

    // The parts shop button is hidden while the quest trigger for hiding the building shop is set;
    // this is read once at init, not on each activation.
    bool bHideShopUI = CQuestTriggers.Instance.CheckTriggered("ShowGUI\\HideBuildingShop");
    buttonChooseParts.gameObject.SetActive(!bHideShopUI);

    m_txtPrestigeLevel = FindElement<Text>("txt_LEVEL");
    m_txtPrestigeValueLevel = FindElement<Text>("TimeRemain");

    m_PrestigeProgressBar = new CUGuiProgressBarBase(
      FindElement<Image>("Fill"),
      null,
      FindTransform("BonusProgressBar"),
      null
    );

    m_TextCurDesc = FindElement<Text>("txt_curLVL").gameObject;
    m_TextCur = FindElement<Text>("txt_curLVLBonus");
    m_TextCurDesc.SetActive(false);
    m_TextCur.text = string.Empty;

    m_TextNxtDesc = FindElement<Text>("txt_nextLVL").gameObject;
    m_TextNxt = FindElement<Text>("txt_nextLVLBonus");
    m_TextNxtDesc.SetActive(false);
    m_TextNxt.text = string.Empty;
  }
  /// <summary>
  /// update
  /// </summary>
  protected override void OnActivate()
  {
    base.OnActivate();
    UpdateLevelAndPrestigeToUI();
    UpdateBonusTextToUI();
  }
  /// <summary>
  /// callback
  /// </summary>
  private void OnPartsShopClicked()
  {
    buildingInfoMenu.CloseSelf();

    building.ShowBuildingPartShop(-1);
  }
  /// <summary>
  /// update level
  /// </summary>
  private void UpdateLevelAndPrestigeToUI()
  {
    int currentPrestige = building.GetBuildingPrestige(building.BuildingParts);
    int curLevel = CStaticDataManager.Instance.GetBuildingLevelTable().GetLevelByXP(currentPrestige);

    int currentLevelRequaredXP = CStaticDataManager.Instance.GetBuildingLevelTable().GetXPRequiredForLevel(curLevel);
    int nextLevelRequaredXP = CStaticDataManager.Instance.GetBuildingLevelTable().GetXPRequiredForLevel(curLevel + 1);

    // Progress is shown relative to the current level's threshold: with 250 prestige, 200 needed
    // for this level and 400 for the next, the text reads 50/200 and the bar sits at 0.25.
    int curXP = currentPrestige - currentLevelRequaredXP;
    int maxXP = nextLevelRequaredXP - currentLevelRequaredXP;

    // When the table gives the next level no higher requirement than the current one, the bar is
    // forced full and both numbers show the next threshold; this also keeps the division below
    // from dividing by zero.
    if(maxXP <= 0)
    {
      curXP = nextLevelRequaredXP;
      maxXP = nextLevelRequaredXP;
    }

    m_txtPrestigeValueLevel.text = curXP.ToString() + "/" + maxXP.ToString();
    m_txtPrestigeLevel.text = curLevel.ToString();

    m_PrestigeProgressBar.SetProgress((float)curXP / (float)maxXP);
  }

  /// <summary>
  /// update text
  /// </summary>
  private void UpdateBonusTextToUI()
  {
    int currentPrestige = building.GetBuildingPrestige(building.BuildingParts);
    int curLevel = CStaticDataManager.Instance.GetBuildingLevelTable().GetLevelByXP(currentPrestige);

    string CurBonusMsg = building.GetBuildingBonusTextForLevel(curLevel);
    string NxtBonusMsg = building.GetBuildingBonusTextForLevel(curLevel + 1);

    // A null or empty bonus text hides the caption and clears the value, so a level without a
    // bonus shows nothing instead of a caption with no text.
    if(!string.IsNullOrEmpty(CurBonusMsg))
    {
      m_TextCurDesc.SetActive(true);
      m_TextCur.text = CurBonusMsg;
    }
    else
    {
      m_TextCurDesc.SetActive(false);
      m_TextCur.text = string.Empty;
    }

    if(!string.IsNullOrEmpty(NxtBonusMsg))
    {
      m_TextNxtDesc.SetActive(true);
      m_TextNxt.text = NxtBonusMsg;
    }
    else
    {
      m_TextNxtDesc.SetActive(false);
      m_TextNxt.text = string.Empty;
    }
  }
}
