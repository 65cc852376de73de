/*
 * Singleton sprite store backed by the "Images/Horse_Info" prefab. Lookups are by name: the
 * property enum's name, "AGING_" plus the group number, or "FEMALE"/"MALE".
 */
using UnityEngine;
using UnityEngine.UI;

using Dralavia;
using Dralavia.Utils;

public class CHorsePropertyIconSpriteInfo : CSingletonSpriteRefStorage<CHorsePropertyIconSpriteInfo>
{
  public override string PrefabPath
  {
    get { return "Images/Horse_Info"; }
  }

  public Sprite GetHorsePropertyIconSprite(CRTypes.EHorseProperty _prop)
  {
    string strSpriteName = _prop.ToString();
    return this.GetSpriteByName(strSpriteName);
  }

  public Sprite GetHorseAgingGroupIconSprite(int _agingGroup)
  {
    return this.GetSpriteByName("AGING_" + _agingGroup.ToString());
  }

  public Sprite GetGenderIconSprite(bool _isFemale)
  {
    return this.GetSpriteByName(_isFemale ? "FEMALE" : "MALE");
  }
}
