/*
 * Declares an internal class with a parameterless constructor and no other members.
 */
namespace HorseFarm.Exhibitions
{
	class CSerializedExhibitionItem
	{
		public CSerializedExhibitionItem()
		{

		}
	}
}
