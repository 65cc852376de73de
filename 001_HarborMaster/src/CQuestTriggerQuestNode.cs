/*
 * Graph node that, on its first Update, creates and adds the quest named by QuestName through the
 * quest manager. While the tutorial is not completed it also requests a game data sync, and then
 * it executes its "On Quest Triggered" output. The m_Triggered flag makes this happen once and is
 * stored in the savegame, so a loaded graph does not add the quest again.
 */
using System.Collections.Generic;
using Dralavia.VSL;

using HarborMaster;

[VSLNode( "Trigger Quest Node", "Quest/" ), NodeOutputContact( "On Quest Triggered", typeof( CExecContact ) )]
public class CQuestTriggerQuestNode : CVSLNode 
{
	/// <summary>
	/// Saved under key "t" and restored on load; it is never cleared in this class.
	/// </summary>
	bool m_Triggered;
    public string QuestName{ get; set; }

	public override void Initialize( int id, string name )
	{
		base.Initialize( id, name );
	}

	public override void Update()
	{      
		base.Update();

		if( !m_Triggered )
		{
			// Set before the quest is created, so the block is skipped on every later Update.
			m_Triggered = true;
			
			CExecContact OnQuestTriggered = GetOutput( "On Quest Triggered" ) as CExecContact;
			CQuestManager.Instance.CreateAndAddQuest(QuestName, true);
            if (!CQuestManager.Instance.IsTutorialCompleted())
            {
                CDralaviaDebug.Log("Tutorial quest added. Saving now.");
                CGameServiceManager.Instance.TriggerSyncGameData();
            }
			OnQuestTriggered.Execute();
		}
	}

    public override void Serialize(Dralavia.Xml.XmlNode myNode, Dictionary<CNodeContact, Dralavia.Xml.XmlElement> serializedContacts, bool useReflection)
    {
        base.Serialize(myNode, serializedContacts, useReflection);

        Dralavia.Xml.XmlAttribute attrib = new Dralavia.Xml.XmlAttribute(myNode);
        attrib.Name         = "QuestName";
        attrib.InnerText    = QuestName;
        myNode.AddAttribute(attrib);
    }

    public override void DeSerialize(Dralavia.Xml.XmlNode myNode)
    {
        base.DeSerialize(myNode);

        string questName;
        // Reads back the attribute that Serialize writes under the same name.
        Dralavia.Xml.XmlHelper.ParseString(myNode, "QuestName", out questName);
        QuestName = questName;
    }


    //---VSLSavegame---//

    public override void SerializeToSavegame(IVSLSerializable serialized)
    {
        if (serialized != null)
        {
            serialized.Set("t", this.m_Triggered);
        }
        else
        {
            CDralaviaDebug.LogError("serialized needs to be of type CSerializedQuestNode for a CQuestCollectRewardNode!");
        }
    }

    public override void DeSerializeFromSaveGame(IVSLSerializable serialized)
    {
        if (serialized != null)
        {
            this.m_Triggered = serialized.GetBool("t");
        }
        else
        {
            // Loading without a savegame entry throws, while saving without one only logs an
            // error.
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
