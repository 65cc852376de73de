/*
 * A selection filter that allows only the entity held in m_objFilter. While m_objFilter is null,
 * only a null selection passes.
 */
using UnityEngine;

class CShopHorseSelectionFilter : HarborMaster.IEntitySelectionFilter {

	public CEntity m_objFilter = null;

	public CShopHorseSelectionFilter() {

	}

	public bool EntityAllowed( CEntity selected, bool release ) {
		if (selected == m_objFilter) return true;
		else return false;
	}

	public string GetSelectionFilterDebugInfo() {
		return "CShopHorseSelectionFilter:" + (m_objFilter==null ? "None":m_objFilter.uid.ToString());
	}
}
