/// <summary>
/// Node contact whose value is a horse entity, registered by factory name.
/// </summary>
[ContactFactory("Horse Contact")]
public class CHorseContact : CGenericNodeContactValue<CEntityHorse>
{
}
