/*
 * Character event kinds; Linked is the only one, with value 0.
 */
namespace HorseFarm
{
	public enum ECharacterEvent
	{
		Linked
	}
}
