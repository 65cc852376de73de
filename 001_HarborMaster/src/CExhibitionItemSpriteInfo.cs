/*
 * Singleton sprite store for exhibition item images, loaded from the prefab path below. Sprites
 * are found by name, either directly or through an item id.
 */
using UnityEngine;

using Dralavia.Utils;
using HorseFarm.Exhibitions;

public class CExhibitionItemSpriteInfo : CSingletonSpriteRefStorage<CExhibitionItemSpriteInfo>
{
    public override string PrefabPath
    {
        get
        {
            return "Images/HoresItems_Info";
        }
    }

    public Sprite GetExhibitionItemSprite(string _itemName)
    {
        return GetSpriteByName(_itemName);
    }

    /// <summary>
    /// Resolves the id through the description registry, then looks up that description's
    /// Spritename.
    /// </summary>
    public Sprite GetExhibitionItemSprite(int _itemId)
    {
        CExhibitionItemDescription itemDesc = CDescriptionRegistry.Instance.GetExhibitionItemDescription(_itemId);
        return GetSpriteByName(itemDesc.Spritename);
    }
}
