/*
 * Base class for tutorial nodes that adds a TriggerSaving flag, stored as the "triggerSaving"
 * attribute. The subclasses shown mark their container dirty on state changes only when the flag
 * is set.
 */
using Dralavia.VSL;
using Dralavia.Xml;


public class CQuestTutorialNode : Dralavia.VSL.CVSLNode
{
    private bool m_TriggerSaving = false;

    public bool TriggerSaving
    {
        get { return m_TriggerSaving; }
        set { m_TriggerSaving = value; }
    }

    public override void Serialize(XmlNode myNode, System.Collections.Generic.Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
    {
        base.Serialize(myNode, serializedContacts, useReflection);
        XmlHelper.AddAttribute(myNode, "triggerSaving", m_TriggerSaving.ToString());
    }

    public override void DeSerialize(XmlNode myNode)
    {
        base.DeSerialize(myNode);
        bool result = false;
        // A missing attribute leaves the flag false.
        if (XmlHelper.ParseBool(myNode, "triggerSaving", out result))
        {
            m_TriggerSaving = result;
        }

    }
}
