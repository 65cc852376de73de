/*
 * Selection filter that allows an entity only when it equals m_objFilter and ignores the release
 * flag. Its debug text shows the filter's uid, or None.
 */
namespace HarborMaster
{
	internal class CReceptionSelectionFilter : IEntitySelectionFilter
	{
		public CEntity	m_objFilter 	= null;


		public CReceptionSelectionFilter ()
		{
		}

		#region IEntitySelectionFilter implementation
		public bool EntityAllowed (CEntity selected, bool release)
		{
			if (selected == m_objFilter) 
				return true;
			
			return false;
		}

		public string GetSelectionFilterDebugInfo ()
		{
			return "CReceptionSelectionFilter:"+(m_objFilter==null?"None":m_objFilter.uid.ToString());
		}
		#endregion
	}
}
