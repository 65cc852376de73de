/*
 * A selection filter that rejects every entity, whatever is selected or released.
 */
using UnityEngine;

class CShopBuildingPartsSelectionFilter : HarborMaster.IEntitySelectionFilter {

	public CShopBuildingPartsSelectionFilter() {
	}

	public bool EntityAllowed( CEntity selected, bool release ) {
		return false;
	}

	public string GetSelectionFilterDebugInfo() {
		return "CShopBuildingPartsSelectionFilter: [None]";
	}
}
