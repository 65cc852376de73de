/// <summary>
/// A contact for the state machine that contains a resource table.
/// </summary>
[ContactFactoryAttribute("Resource Contact")]
public class CResourceContact : CGenericNodeContactValue<CResourceTable>
{
}
