/*
 * On each update, clears the GUI button filters and the entity selection filters when their bool
 * inputs are true; false inputs leave the filters in place.
 */
using UnityEngine;

using VSL = Dralavia.VSL;

[VSL.VSLNode("Clear Button Block", "Tutorial/")]
public class CQuestClearButtonBlockNode : VSL.CVSLNode
{
	[VSL.NodeInputContactField("Unlock Buttons")]
	VSL.CBoolContact m_UnlockButtons;
	
	[VSL.NodeInputContactField("Unlock Entities")]
	VSL.CBoolContact m_UnlockEntities;
	
	public override void Update ()
	{
		base.Update();
		
		if(m_UnlockButtons.Value)
		{
			CUGuiEventHandlers.ClearButtonFilters();
		}
		
		if(m_UnlockEntities.Value)
		{
			CSelectionManager.Instance.ClearSelectionFilters();
		}
	}
}
