/// <summary>
/// Holds an unlocked feature's type, its shop item description and optional caller-defined user
/// data.
/// </summary>
public class CUnlockedFeatureInfo
{
    public CUnlockedFeatureInfo(EUnlockedFeatureType _type, IShopItemDescription _desc, object _userdata = null)
    {
        type = _type;
        description = _desc;
        userdata = _userdata;
    }

    public EUnlockedFeatureType type = EUnlockedFeatureType.NONE;
    public IShopItemDescription description;
    public object userdata;
}
