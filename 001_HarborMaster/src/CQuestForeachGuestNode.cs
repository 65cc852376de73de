/*
 * On each update, places every human entity in turn on the Entity output and fires Loop once for
 * each.
 */
using UnityEngine;

using VSL = Dralavia.VSL;

[VSL.VSLNode("For Each Guest", "Quest/")]
public class CQuestForeachGuestNode: VSL.CVSLNode
{
	[VSL.NodeOutputContactField("Entity")]
	CEntityContact m_GuestContact;
	
	[VSL.NodeOutputContactField("Loop")]
	VSL.CExecContact m_LoopContact;

	public override void Update ()
	{
		base.Update();
		CEntityManager.Instance.ForEachEntityOfType<CEntityHuman>(ForEachGuest);
	}
	
	void ForEachGuest(CEntityHuman guest)
	{
		m_GuestContact.Value = guest;
		m_LoopContact.Execute();
	}
}
