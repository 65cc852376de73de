/*
 * Looks up exhibition category icons by the category enum's name in the sprite storage loaded from
 * its prefab path.
 */
using HorseFarm.Exhibitions;
using Dralavia.Utils;
using UnityEngine;


public class CExhibitionCategorySpriteInfo : CSingletonSpriteRefStorage<CExhibitionCategorySpriteInfo>
{
    public override string PrefabPath { get { return "Images/EventIcons_Info"; } }

    public Sprite GetCategoryIconSprite(EExhibitionCategory _categ)
    {
        return GetSpriteByName(_categ.ToString());
    }
}
