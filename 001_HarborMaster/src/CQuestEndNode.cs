/*
 * Quest end node that copies its Quest Done and Successful inputs into IsDone and IsSuccessfull on
 * each update. A missing Successful input counts as success, and a missing Quest Done input leaves
 * both flags unchanged and logs a warning.
 */
using UnityEngine;

using VSL = Dralavia.VSL;

[VSL.VSLNode("End", "Quest/", CreateOutputExecutionNode = false)]
[VSL.NodeInputContact("Successful", typeof(VSL.CBoolContact))]
[VSL.NodeInputContact("Quest Done", typeof(VSL.CBoolContact))]
public class CQuestEndNode : VSL.CVSLNode
{
	public bool IsDone { get; private set; }
	public bool IsSuccessfull { get; private set; }

	public override void Update ()
	{
		base.Update();
		var done = GetInput("Quest Done") as CGenericNodeContactValue<bool>;
		var success = GetInput("Successful") as CGenericNodeContactValue<bool>;
		if(done != null)
		{
			IsDone = done.Value;
			if(success != null)
			{				
				IsSuccessfull = success.Value;
			}else
			{
				IsSuccessfull = true;
			}
		}else
		{
			CDralaviaDebug.LogWarning("End Node has no valid InputContacts of type bool!");
		}
	}
}
