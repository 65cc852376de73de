/// <summary>
/// Carried through the skip-wish dialog as user data: the reward paid once the player confirms,
/// and the efficiency factor it is spawned with.
/// </summary>
public class OverjumpWishParam
{
    public CResourceTable table;
    public float efficencyXpVc = 1.0f;
}
