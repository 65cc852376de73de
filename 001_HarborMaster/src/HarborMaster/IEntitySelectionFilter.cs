/*
 * Decides whether an entity may be selected or released, and gives debug text.
 */
namespace HarborMaster
{
	public interface IEntitySelectionFilter
	{
		bool EntityAllowed(CEntity selected, bool release);
		string GetSelectionFilterDebugInfo();
	}
}
