/*
 * Declares an empty exhibition description type with no members.
 */
using Dralavia.Xml;
using HarborMaster;

namespace HorseFarm.Exhibitions
{
	public class CExhibitionDescription
	{
	}
}
