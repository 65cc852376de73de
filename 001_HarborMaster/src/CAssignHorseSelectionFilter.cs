/*
 * Admits only the one entity held in m_objFilter, compared by reference; the debug info gives its
 * uid, or None.
 */
using HarborMaster;

internal class CAssignHorseSelectionFilter : IEntitySelectionFilter
{
	public CEntity m_objFilter;

	public bool EntityAllowed(CEntity selected, bool release)
	{
		return (object)selected == (object)this.m_objFilter;
	}

	public string GetSelectionFilterDebugInfo()
	{
		return "CAssignHorseSelectionFilter:" + ((this.m_objFilter == null) ? "None" : this.m_objFilter.uid.ToString());
	}
}
