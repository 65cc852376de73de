/*
 * On each update, writes every stationary entity in turn to the Entity output and fires Loop once
 * for each, so downstream nodes run for one building before the next is set.
 */
using UnityEngine;

using VSL = Dralavia.VSL;

[VSL.VSLNode("For Each Building", "Quest/")]
public class CQuestForeachBuildingNode: VSL.CVSLNode
{
	
	[VSL.NodeOutputContactField("Entity")]
	CEntityContact m_BuildingContact;
	
	[VSL.NodeOutputContactField("Loop")]
	VSL.CExecContact m_LoopContact;
	
	public override void Update ()
	{
		base.Update();
		CEntityManager.Instance.ForEachEntityOfType<CEntityStationary>(ForEachStationary);
	}
	
	void ForEachStationary(CEntityStationary building)
	{
		m_BuildingContact.Value = building;
		m_LoopContact.Execute();
	}
}
