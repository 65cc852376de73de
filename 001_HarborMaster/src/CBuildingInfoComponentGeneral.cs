/*
 * Fills the general tab of the building info menu: it shows the building's localized name, adds an
 * extra localized suffix for extra buildings, and shows an icon chosen through the building's
 * character wish id.
 */
using UnityEngine;
using UnityEngine.UI;

public class CBuildingInfoComponentGeneral : CBaseBuildingInfoComponent
{
  protected override void OnInitGuiElements()
  {
    Text labelBuilding = FindElement<Text>("tb_buildingNAME");
    labelBuilding.text = CDralaviaLocaManager.GetInstance().Get(desc.m_LocaId);
    if(building.IsExtraBuilding)
    {
      labelBuilding.text += " " + CDralaviaLocaManager.GetInstance().Get(65);
    }

    int wishID = CCharacterWishManager.Instance.CalcBuildingWishId(building.DescriptionContainer.Id);
    string iconName = CCharacterWishManager.Instance.GetIconNameCore(wishID);
    Image icon = FindElement<Image>("Image");
    icon.sprite = CWishSpriteInfo.Instance.GetSpriteByName(iconName);
  }
}
