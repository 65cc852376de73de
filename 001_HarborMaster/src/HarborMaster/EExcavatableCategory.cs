/*
 * Excavatable categories; EOL and its two aliases all equal 2, the number of real categories.
 */
namespace HarborMaster
{
	public enum EExcavatableCategory
	{
		Obstacles,
		Trash,
		EOL, NumCategories = EOL, num_excavatable_categories = EOL
	}
}
