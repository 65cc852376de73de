/*
 * Removes a number of products of one type from buildings of a named type, all or nothing. Update
 * scans the product slots of every such building until Amount matches are gathered. It empties
 * them only when exactly Amount were found, then fires the consumed or failed output.
 */
using UnityEngine;
using System.Collections.Generic;

using Dralavia.VSL;
using VSL = Dralavia.VSL;

[VSL.VSLNode("Consume Product", "Quest/")]
public class CQuestConsumeProductNode: VSL.CVSLNode
{	
	[VSL.NodeInputContactField("Building Type")]
	VSL.CStringContact m_BuildingType;
	[VSL.NodeInputContactField("Product Type")]
	VSL.CIntContact m_ProductType;
	
	[VSL.NodeInputContactField("Amount")]
	VSL.CIntContact m_Amount;
	
	
	[VSL.NodeOutputContactField("On Consumed Products")]
	VSL.CExecContact m_ConsumedExec;
	
	[VSL.NodeOutputContactField("On Failed To Consume Products")]
	VSL.CExecContact m_FailedToConsume;
	
	public override	void Update ()
	{
		base.Update();
		
		var type = CEntityFactory.Instance.GetRegisteredType(CEntityFactory.GetTypeId(m_BuildingType.Value));
		var buildings = CEntityManager.Instance.GetAllEntitiesOfType(type);
		
		var slotsToDelete = new List<CSlotBase>();
		var amount = m_Amount.Value;
		
		foreach(var b in buildings)
		{
			if(amount <= 0)
				break;
			
			if(b is CEntityStationaryWithSlots)
			{
				var building = b as CEntityStationaryWithSlots;
				var slots = building.GetSlotManager().GetSlots(CRTypes.ESlotType.PRODUCT);
				foreach(var s in slots)
				{
					if(s.Data == m_ProductType.Value)
					{
						slotsToDelete.Add(s);
						amount--;
						
						if(amount <= 0)
							break;
					}
				}
			}
		}
		
		// Amount 3 with only 2 matching slots empties nothing and fires the failure output. Amount
		// 0 gathers nothing and counts as success.
		if(m_Amount.Value == slotsToDelete.Count)
		{
			foreach(var s in slotsToDelete)
			{
				s.EmptySlot();
			}
			
			m_ConsumedExec.Execute();
		}else{
			m_FailedToConsume.Execute();
		}
	}
}
