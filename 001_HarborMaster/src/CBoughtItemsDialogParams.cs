/*
 * Carries the purchased garage entries that CBoughtItemsDialog lists.
 */
using HarborMaster;
using System.Collections.Generic;

public class CBoughtItemsDialogParams : CLogicParams
{
	public List<CGarageEntity> entities = new List<CGarageEntity>();
}
