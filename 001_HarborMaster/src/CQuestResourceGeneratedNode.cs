/*
 * Turns resource-generation events from the player manager into a queue of amounts, which the
 * graph drains one per Update through the Amount output. The handler keeps only events of the
 * chosen resource type whose cause passes the m_Causes mask, appends them and asks for an update.
 * Update removes the oldest entry and asks again while entries remain, so a burst of events is not
 * collapsed into one. OnFinished removes the subscription made in Initialize.
 */
using System.Collections.Generic;
using Dralavia.VSL;
using Dralavia.Xml;
using static CRTypes;

[VSLNode("Resource Generated Node", "Events/", IsTriggerNode=true)]
[NodeOutputContact("Amount", typeof(CIntContact))]
public class CQuestResourceGeneratedNode : CVSLNode
{
    EResourceType m_ResourceType;
    /// <summary>
    /// Defaults to All, so every cause passes unless the mask is narrowed.
    /// </summary>
    EResourceGenerationCause m_Causes = EResourceGenerationCause.All;

    /// <summary>
    /// First-in, first-out list of matching events; only the amount of each entry is read back.
    /// </summary>
    private List<KeyValuePair<EResourceType, int>> m_Resources = new List<KeyValuePair<EResourceType, int>>();

    public override void Initialize( int id, string name )
    {
        base.Initialize( id, name );

        if(CPlayerManager.Instance != null)
        {
            CPlayerManager.Instance.OnResourceGenerated += OnResourceGenerated;
        }
    }

    public EResourceType ResourceType { get{ return m_ResourceType; } set { m_ResourceType = value; } }
    public EResourceGenerationCause Causes { get{ return m_Causes; } set { m_Causes = value; } }

    void OnResourceGenerated( EResourceGenerationCause cause, EResourceType type, int amount )
    {
        // The event passes only when masking the cause with m_Causes leaves a nonzero value and
        // the type matches.
        if((int)FlagExtensions.ApplyMask<EResourceGenerationCause>(cause, m_Causes) != 0 && type == m_ResourceType)
        {
            m_Resources.Add(new KeyValuePair<EResourceType, int>(type, amount));
            ParentContainer.NotifyNodeNeedsUpdate( this );
        }
    }

    public override void Update()
    {
        base.Update();

        CGenericNodeContactValue<int> Amount = GetOutput("Amount") as CGenericNodeContactValue<int>;

        if(m_Resources.Count > 0)
        {
            KeyValuePair<EResourceType, int> toProcess = m_Resources[0];
            m_Resources.RemoveAt( 0 );

            // Example: events of 5 then 3 give Amount 5 on the first Update, which requests
            // another update, and Amount 3 on the next.
            Amount.Value = toProcess.Value;

            // still have resources left to process
            if(m_Resources.Count > 0)
            {
                ParentContainer.NotifyNodeNeedsUpdate( this );
            }
        }
        else
        {
            // With nothing queued the output resets to 0.
            Amount.Value = 0;
        }
    }

    public override void OnFinished()
    {
        base.OnFinished();

        if(CPlayerManager.Instance != null)
        {
            CPlayerManager.Instance.OnResourceGenerated -= OnResourceGenerated;
        }
    }

    public override void Serialize(Dralavia.Xml.XmlNode myNode, System.Collections.Generic.Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
    {
        base.Serialize(myNode, serializedContacts, useReflection);
        // Causes are written as the integer value of the flag set rather than as names, so
        // DeSerialize reads them back with ParseInt.
        XmlHelper.AddAttribute( myNode, "causes", ((int)m_Causes).ToString() );
        XmlHelper.AddAttribute( myNode, "resourceType", m_ResourceType.ToString( ) );
    }

    public override void DeSerialize(Dralavia.Xml.XmlNode myNode)
    {
        base.DeSerialize(myNode);
        int tmpCauses = 0;
        XmlHelper.ParseInt( myNode, "causes", out tmpCauses );
        m_Causes = ( EResourceGenerationCause ) tmpCauses;
        XmlHelper.ParseEnum<EResourceType>( myNode, "resourceType", out m_ResourceType );
    }
}
