/// <summary>
/// The contact direction under the name CGenericNodeContact uses; it is CNodeContact's
/// ContactTypeEnum.
/// </summary>
public static class EContactType
{
	public const CNodeContact.ContactTypeEnum CONTACT_INPUT = CNodeContact.ContactTypeEnum.Input;
}
