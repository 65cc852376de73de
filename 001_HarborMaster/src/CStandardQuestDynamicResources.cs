using Dralavia.VSL;

public class CQuestDynamicResourcesNode: CQuestAdjustResourcesNode {

	/// <summary>
	/// Each read rebuilds the table from the current reward inputs, so it reflects their values at
	/// that moment.
	/// </summary>
	public override CResourceTable ResourceTable {
		get {
			UpdateResourceTable();
			return base.ResourceTable;
		}
	}
	
	protected void UpdateResourceTable()
	{
		//rebuild the resource table
		m_ResourceTable = new CResourceTable();
		foreach(var contact in InputContacts) {
			var resContact = contact as CQuestRewardContact;
			if(resContact != null)
			{
				m_ResourceTable.AddRow(resContact.GetTableRow());
			}
		}
	}

}

/// <summary>
/// Dynamic rewards node.
/// This node can reward something, when the action that triggers it is done.
/// It dynamically creates a reward when it is triggered.
/// </summary>
public class CQuestDynamicRewardNode : CQuestCollectRewardNode
{
	/// <summary>
	/// Rewards come from the connected reward contacts rather than a stored table.
	/// </summary>
	public CQuestDynamicRewardNode()
		: base()
	{
	}

	public override void Update()
	{
		base.Update();
		// Rebuilt after the base update so the table follows input changes while the node is live.
		UpdateTable();
	}

	protected override void OnTrigger()
	{
		// compute rewards
		UpdateTable();

		base.OnTrigger();
	}

	void UpdateTable()
	{
		var table = new CResourceTable();

		foreach (var contact in InputContacts)
		{
			var resContact = contact as CQuestRewardContact;
			if (resContact != null)
			{
				table.AddRow(resContact.GetTableRow());
			}
		}

		m_ResourceTable = table;
	}

	/// <summary>
	/// Not stored in the node data, as it is always rebuilt from the inputs.
	/// </summary>
	protected override bool SerializeResourceTable
	{
		get
		{
			return false;
		}
	}
}
