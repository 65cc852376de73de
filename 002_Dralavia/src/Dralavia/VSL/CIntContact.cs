/*
 * Int-valued node contact, registered with the contact factory as "Int Contact".
 */
namespace Dralavia.VSL
{
	//Int node contact
	[ContactFactory("Int Contact")]
	public class CIntContact : CGenericNodeContactValue<int>
	{
		public CIntContact()
		{
		}
	}
}
