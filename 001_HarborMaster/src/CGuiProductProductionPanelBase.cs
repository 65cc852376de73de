/*
 * Base for production slot panels; ParentEntry is null when Parent is not a
 * CGuiProductProductionEntry.
 */
using UnityEngine;

public class CGuiProductProductionPanelBase : CGuiLogicComponent 
{
	// Properties ==================================================================
	public CGuiProductProductionEntry ParentEntry
	{
		get
		{
			return Parent as CGuiProductProductionEntry;
		}
	}
}
