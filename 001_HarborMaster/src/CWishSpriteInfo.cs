using Dralavia.Utils;

/// <summary>
/// Sprites of wishes and products (resource and product icons of wishes, producers and claims).
/// </summary>
public class CWishSpriteInfo : CSingletonSpriteRefStorage<CWishSpriteInfo>
{
    public override string PrefabPath
    {
        get { return "Images/Wish_Info"; }
    }
}
