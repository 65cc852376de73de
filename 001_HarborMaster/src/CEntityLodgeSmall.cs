/// <summary>
/// Lodge variant with no members of its own; it behaves exactly as CEntityLodge.
/// </summary>
public class CEntityLodgeSmall : CEntityLodge
{
}
