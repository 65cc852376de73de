/*
 * Looks up a collectable's sprite by fetching the item's inventory description and resolving its
 * sprite name from the storage loaded at PrefabPath.
 */
using HorseFarm;
using Dralavia.Utils;
using UnityEngine;

public class CCollectableSpriteInfo : CSingletonSpriteRefStorage<CCollectableSpriteInfo> 
{
    public override string PrefabPath
    {
        get
        {
            return "Images/CollectableSprite_Info";
        }
    }

    public Sprite GetCollectableSprite( int _itemId, bool _resolveRandomSet )
    {
        // _resolveRandomSet is passed straight to the inventory lookup, so it decides which
        // description's sprite name is used.
        CInventoryItemDescription desc      = CInventoryManager.Instance.GetDescription( _itemId, _resolveRandomSet );
        return GetSpriteByName( desc.Spritename );
    }
}
