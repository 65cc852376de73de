/*
 * Float-valued node contact, registered with the contact factory as "Float Contact".
 */
namespace Dralavia.VSL
{
	//Float node contact
	[ContactFactory("Float Contact")]
	public class CFloatContact : CGenericNodeContactValue<float>
	{
		public CFloatContact()
		{
		}
	}
}
