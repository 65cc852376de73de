/*
 * Shows a quest dialog with the configured title and description localization ids at most once,
 * and reports this on the Triggered output. Without a Trigger input contact, the dialog opens on
 * the first Update. With one, it opens on the first Update where that input is true. The
 * m_Triggered flag blocks repeats and is written to and read from savegames, so a dialog already
 * shown is not shown again after loading. The two ids round-trip through the node XML.
 */
using Dralavia.VSL;
using Dralavia.Xml;
using Dralavia.Utils;
using System.Collections.Generic;
using static CRTypes;


[VSLNode("Quest Show Dialog Node", "Quest/")]
public class CQuestShowDialogNode : CVSLNode
{
    /// <summary>
    /// One-shot latch: once true, this class only sets it back through savegame loading.
    /// </summary>
    private bool m_Triggered;
    private int m_TitleLocaID;
    private int m_DescriptionLocaID;


    public int TitleLocaID { get{ return m_TitleLocaID; } set { m_TitleLocaID = value; } }
    public int DescriptionLocaID { get{ return m_DescriptionLocaID; } set { m_DescriptionLocaID = value; } }

    public override void Serialize(Dralavia.Xml.XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
    {
        base.Serialize(myNode, serializedContacts, useReflection);

        XmlAttribute descriptionLocaIdAttrib = new XmlAttribute(myNode);
        descriptionLocaIdAttrib.Name = "descriptionLocaID";
        descriptionLocaIdAttrib.InnerText = m_DescriptionLocaID.ToString();
        myNode.AddAttribute(descriptionLocaIdAttrib);

        XmlAttribute titleLocaIdAttrib = new XmlAttribute(myNode);
        titleLocaIdAttrib.Name = "titleLocaID";
        titleLocaIdAttrib.InnerText = m_TitleLocaID.ToString();
        myNode.AddAttribute(titleLocaIdAttrib);
    }

    public override void DeSerialize(XmlNode myNode)
    {
        base.DeSerialize(myNode);
        int parsedDescription = 0;
        // A missing or unparsable id keeps its current value.
        if (XmlHelper.ParseInt(myNode, "descriptionLocaID", out parsedDescription))
        {
            m_DescriptionLocaID = parsedDescription;
        }
        int parsedTitle = 0;
        if (XmlHelper.ParseInt(myNode, "titleLocaID", out parsedTitle))
        {
            m_TitleLocaID = parsedTitle;
        }
    }

    public override void Update()
    {
        base.Update();

        CGenericNodeContactValue<bool> trigger = GetInput("Trigger") as CGenericNodeContactValue<bool>;
        CGenericNodeContactValue<bool> triggered = GetOutput("Triggered") as CGenericNodeContactValue<bool>;

        // With the Trigger input absent, the dialog fires unconditionally on the first Update.
        if (trigger == null)
        {
            if (!m_Triggered)
            {
                ParentContainer.SetDirty();
                CDialogParams dialog = new CDialogParams("QuestDialog", m_TitleLocaID, m_DescriptionLocaID);
                CLogicManager.Instance.AddLogic<CDialog>(dialog);
            }
            m_Triggered = true;

            if(triggered != null)
            {
                triggered.Value = m_Triggered;
            }
        }

        if (trigger != null)
        {
            // Example: Trigger false gives Triggered false. Trigger true then opens the dialog and
            // sets Triggered true. Trigger false afterwards leaves Triggered true and opens no new
            // dialog.
            if(trigger != null && trigger.Value)
            {
                if (!m_Triggered)
                {
                    ParentContainer.SetDirty();
                    CDialogParams dialog = new CDialogParams("QuestDialog", m_TitleLocaID, m_DescriptionLocaID);
                    CLogicManager.Instance.AddLogic<CDialog>(dialog);
                }
                m_Triggered = true;
            }

            if(triggered != null)
            {
                triggered.Value = m_Triggered;
            }
        }
    }

    public override void SerializeToSavegame(IVSLSerializable serialized)
    {
        // Saved under key t, the same key that DeSerializeFromSaveGame reads.
        serialized.Set("t", m_Triggered);
    }

    public override void DeSerializeFromSaveGame(IVSLSerializable serialized)
    {
        m_Triggered = serialized.GetBool("t");
    }

    public override bool HasSavegameSerialization
    {
        get
        {
            return true;
        }
    }
}
