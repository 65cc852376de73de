/*
 * Quest node that reports its quest's reward as collectable and fires On Reward Collected once
 * Activate has been called. Editor XML stores ButtonLocaID and, when SerializeResourceTable is
 * true, the resource table. The savegame stores only the activated flag.
 */
using UnityEngine;
using System.Collections.Generic;

using Dralavia.Xml;
using VSL = Dralavia.VSL;

[VSL.VSLNode("Collect Reward", "Quest/")]
[VSL.NodeOutputContact("On Reward Collected", typeof(VSL.CExecContact))]
public class CQuestCollectRewardNode : VSL.CVSLNode
{
	
	public int ButtonLocaID {get;set;}

	/// <summary>
	/// Reset to false at the start of each Update, so the check there always passes and OnTrigger
	/// runs on every update in which the output contact exists.
	/// </summary>
	private bool m_Triggered;
	
	public bool Triggered
    {
		get { return m_Triggered; }
	}
    
	bool m_Activated;
    public bool Activated
    {
		get
		{
			return m_Activated;
		}
	}

    protected CResourceTable m_ResourceTable = new CResourceTable();
    public CResourceTable ResourceTable
    {
        get { return m_ResourceTable; }
    }

    protected virtual bool SerializeResourceTable
    {
        get
        {
            return true;
        }
    }

	public CQuestCollectRewardNode()
    {

	}
	
	public void Activate() {
        m_Activated = true;
		// Requests an Update so the output can fire on the next pass after activation.
		ParentContainer.NotifyNodeNeedsUpdate(this);
		ParentContainer.SetDirty();
	}

    protected virtual void OnTrigger()
    {
        // The cast throws InvalidCastException unless the container is a CRailWorldNodeContainer.
        var vsl = ((RailWorld.VSL.CRailWorldNodeContainer)m_NodeContainer).Quest;
        CQuestManager.Instance.NotifyQuestRewardCollectable(vsl);
    }
	
	public override void Update()
	{
		base.Update();
		m_Triggered = false;
		
		
		var inTrigger = GetInput("Trigger") as CGenericNodeContactValue<bool>;
		var outTriggered = GetOutput("Triggered") as CGenericNodeContactValue<bool>;
		
		var outExe = GetOutput("On Reward Collected") as VSL.CExecContact;
		if (outExe != null) {
			if (!m_Triggered)
			{
				m_Triggered = true;
				OnTrigger();
			}
			
			// On Reward Collected fires on every update after activation, not only once.
			if (m_Triggered && m_Activated)
				outExe.Execute();
		}
	}
	
	public override void Serialize(Dralavia.Xml.XmlNode myNode, Dictionary<CNodeContact, Dralavia.Xml.XmlElement> serializedContacts, bool useReflection)
	{
		base.Serialize(myNode, serializedContacts, useReflection);

        if (SerializeResourceTable)
        {
            m_ResourceTable.ToXmlNode(myNode);
        }

		var attLocaID = new XmlAttribute(myNode);
		attLocaID.Name = "ButtonLocaID";
		attLocaID.InnerText = ButtonLocaID.ToString();
		myNode.AddAttribute(attLocaID);
	}
	
	public override void DeSerialize(Dralavia.Xml.XmlNode myNode)
	{
		base.DeSerialize(myNode);
        
		int locaId = -1;
		Dralavia.Xml.XmlHelper.ParseInt(myNode, "ButtonLocaID", out locaId);
		ButtonLocaID = locaId;

        if (SerializeResourceTable)
        {
            // Subclasses that return false keep their current table and do not read it from XML.
            m_ResourceTable = new CResourceTable(myNode);
        }
	}
	
	public override void  SerializeToSavegame (VSL.IVSLSerializable serialized)
	{
		if(serialized != null)
		{
			// Key "t" holds the activated flag and must match the key DeSerializeFromSaveGame
			// reads.
			serialized.Set("t",  m_Activated);
		}else{
			CDralaviaDebug.LogError("serialized needs to be of type CSerializedQuestNode for a CQuestCollectRewardNode!");
		}
	}

	
	public override void  DeSerializeFromSaveGame (VSL.IVSLSerializable serialized)
	{
		if(serialized != null)
		{
			m_Activated = serialized.GetBool("t");
		}else{
			// A missing object only logs an error when saving, but throws when loading.
			throw new GameConfigException("serialized needs to be of type CSerializedQuestNode for a CQuestCollectRewardNode!");
		}
    }

    public override bool HasSavegameSerialization
    {
        get
        {
            return true;
        }
    }

}
