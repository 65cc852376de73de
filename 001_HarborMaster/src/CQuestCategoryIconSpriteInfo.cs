/*
 * Returns the icon sprite for a quest category by using the category enum's name as the sprite
 * name in a singleton sprite store tied to the prefab path below.
 */
using Dralavia.Utils;
using UnityEngine;
using static CRTypes;

public class CQuestCategoryIconSpriteInfo : CSingletonSpriteRefStorage<CQuestCategoryIconSpriteInfo>
{
    public override string PrefabPath
    {
        get {return "Images/QuestCategorySprite_Info";}
    }

    public Sprite GetQuestCategoryIconSprite(EQuestCategory _categ)
    {
        string categoryName = _categ.ToString();
        return GetSpriteByName(categoryName);
    }
}
