using Dralavia.Utils;

/// <summary>
/// Sprites of resources and harbor values, named after their enum members.
/// </summary>
public class CResourceSpriteInfo : CSingletonSpriteRefStorage<CResourceSpriteInfo>
{
    public override string PrefabPath
    {
        get { return "Images/Resource_Info"; }
    }
}
