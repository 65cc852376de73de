namespace Dralavia.VSL
{
	//String node contact
	[ContactFactory("String Contact")]
	public class CStringContact : CGenericNodeContactValue<string>
	{
	}
}
