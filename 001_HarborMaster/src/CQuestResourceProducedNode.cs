/*
 * Emits an event for each production of a chosen resource type by producers of a chosen class,
 * optionally limited to one owner entity id. In CLAIMED state it reacts to the production
 * manager's per-resource event. In FINISHED state it reacts to the finished-production event and
 * builds one CProducedResource per item generated from the producer's out table. Both paths share
 * one filter and one queue. Update takes the oldest queued production, writes its amount, owner id
 * and an active flag to the outputs, and requests itself again while more remain.
 */
using System;
using System.Collections.Generic;
using Dralavia.Utils;
using Dralavia.VSL;
using Dralavia.Xml;
using static CRTypes;
using HarborMaster;

[VSLNode("Resource Produced", "Events/", IsTriggerNode=true)]
[NodeOutputContact("Amount", typeof(CIntContact))]
[NodeOutputContact("Amount Float", typeof(CFloatContact))]
[NodeOutputContact("Active Event", typeof(CBoolContact))]
[NodeOutputContact("Entity Id", typeof(CIntContact))]
public class CQuestResourceProducedNode : CVSLNode
{
    public enum EProductionState
    {
        FINISHED,
        CLAIMED,
    }

    EResourceType m_ResourceType;

    /// <summary>
    /// Selects which production-manager event feeds the queue; the default CLAIMED uses the
    /// per-resource event.
    /// </summary>
    EProductionState m_ProductionState = EProductionState.CLAIMED;
    
    bool m_FilterEntityId;
    int m_EntityId;
    /// <summary>
    /// Defaults to the bare name of CBuildingResourceProducer and is resolved into m_ProducerType
    /// when the script starts.
    /// </summary>
    string m_ProducerTypeName = typeof(CBuildingResourceProducer).Name;
    /// <summary>
    /// Stays null until OnVSLStarted; while it is null, the filter rejects every production.
    /// </summary>
    System.Type m_ProducerType = null;

    private List<CProducedResource> m_ProducedResources = new List<CProducedResource>();

    public EProductionState ProductionState { get{ return m_ProductionState; } set { m_ProductionState = value; } }
    public EResourceType ResourceType { get{ return m_ResourceType; } set { m_ResourceType = value; } }
    public bool FilterEntityId { get{ return m_FilterEntityId; } set { m_FilterEntityId = value; } }
    public int EntityId { get{ return m_EntityId; } set { m_EntityId = value; } }
    /// <summary>
    /// Setting a new name does not re-resolve m_ProducerType; the change only takes effect at the
    /// next OnVSLStarted.
    /// </summary>
    public string ProducerTypeName { get { return m_ProducerTypeName; } set { m_ProducerTypeName = value; } }

    public override void Initialize( int id, string name )
    {
        base.Initialize( id, name );
        // registering is done in OnVSLStarted()
    }

    public override void OnVSLStarted(bool _isNew)
    {
        base.OnVSLStarted(_isNew);

        if(!string.IsNullOrEmpty(m_ProducerTypeName))
        {
            // Type.GetType with a bare name only finds a type without a namespace in the calling
            // assembly or the core library, and returns null when nothing matches. Resolving
            // before subscribing means the filter has its type before any event arrives.
            m_ProducerType = Type.GetType(m_ProducerTypeName);
        }

        if(CProductionManager.Instance != null)
        {
            CProductionManager.Instance.OnResourceProduced += OnResourceProduced;
            CProductionManager.Instance.OnResourceProductionFinished += OnResourceProductionFinished;
        }
    }

    public override void OnFinished()
    {
        if(CProductionManager.Instance != null)
        {
            CProductionManager.Instance.OnResourceProduced -= OnResourceProduced;
            CProductionManager.Instance.OnResourceProductionFinished -= OnResourceProductionFinished;
        }

        base.OnFinished();
    }

    void OnResourceProduced( CProducedResource producedResource )
    {
        if(m_ProductionState == EProductionState.CLAIMED)
        {
            CheckProductionAndNotify(producedResource);
        }
    }

    void OnResourceProductionFinished(CResourceProducer _producer)
    {
        // Producers without an out table report nothing in FINISHED state.
        if(m_ProductionState == EProductionState.FINISHED
            && _producer.OutTable != null)
        {
            // Each generated item becomes a separate production, so a table that yields two items
            // can queue two entries.
            List<CResourceItemData> generated = _producer.OutTable.GenerateResourceItems();
            foreach(CResourceItemData item in generated)
            {
                CProducedResource producedResource = new CProducedResource(item, _producer);
                CheckProductionAndNotify(producedResource);
            }
        }
    }

    private void CheckProductionAndNotify(CProducedResource producedResource)
    {
        bool Matches = ProductionMatchesFilter(producedResource);

        if(Matches)
        {
            m_ProducedResources.Add(producedResource);
            ParentContainer.NotifyNodeNeedsUpdate( this );
        }
    }

    bool ProductionMatchesFilter(CProducedResource producedResource)
    {
        if(m_ResourceType != producedResource.ResourceData.type)
        {
            return false;
        }

        System.Type producerType = producedResource.Producer.GetType();

        // Accepts the configured class itself or any subclass. For example, with
        // CBuildingResourceProducer, both a direct instance and a derived producer pass, while any
        // unrelated producer class fails.
        if(m_ProducerType == null || (!producerType.Equals(m_ProducerType) && !producerType.IsSubclassOf(m_ProducerType)))
        {
            return false;
        }

        // The owner id is only compared when FilterEntityId is set.
        if(m_FilterEntityId && m_EntityId != producedResource.Producer.Owner.DescriptionContainer.Id )
        {
            return false;
        }

        return true;
    }

    public override void Update()
    {
        base.Update();

        CGenericNodeContactValue<int> Amount = GetOutput("Amount") as CGenericNodeContactValue<int>;
        CGenericNodeContactValue<float> Amount_Float = GetOutput("Amount Float") as CGenericNodeContactValue<float>;
        CGenericNodeContactValue<bool> activeEvent = GetOutput("Active Event") as CGenericNodeContactValue<bool>;
        CIntContact EntityId = GetOutput("Entity Id") as CIntContact;

        // With an empty queue nothing is written, so the outputs keep the values of the last
        // processed production.
        if(m_ProducedResources.Count > 0)
        {
            CProducedResource producedResource = m_ProducedResources[0];
            m_ProducedResources.RemoveAt( 0 );

            // still have resources left to process
            if(m_ProducedResources.Count > 0)
            {
                ParentContainer.NotifyNodeNeedsUpdate( this );
            }

            if(Amount != null)
            {
                Amount.Value = producedResource.ResourceData.amount;
            }

            if(Amount_Float != null)
            {
                // The same integer amount, converted for graphs that need a float.
                Amount_Float.Value = (float)producedResource.ResourceData.amount;
            }

            if(activeEvent != null)
            {
                activeEvent.Value = true;
            }

            if(EntityId != null)
            {
                EntityId.Value = producedResource.Producer.Owner.DescriptionContainer.Id;
            }
        }
    }

    public override void Serialize(Dralavia.Xml.XmlNode myNode, System.Collections.Generic.Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
    {
        base.Serialize(myNode, serializedContacts, useReflection);
        XmlHelper.AddAttribute( myNode, "producerType", m_ProducerTypeName );
        XmlHelper.AddAttribute( myNode, "productionState", m_ProductionState.ToString() );
        XmlHelper.AddAttribute( myNode, "resourceType", m_ResourceType.ToString( ) );
        // The flag is written with bool.ToString, so the text is True or False.
        XmlHelper.AddAttribute( myNode, "filterEntityId", m_FilterEntityId.ToString() );
        XmlHelper.AddAttribute( myNode, "entityId", m_EntityId.ToString() );
    }

    public override void DeSerialize(Dralavia.Xml.XmlNode myNode)
    {
        base.DeSerialize(myNode);

        string parsedProducerTypeName = string.Empty;
        // producerType and productionState keep their current values when the attribute is missing
        // or unreadable; the other three fields are handed straight to the parsers as out
        // parameters.
        if(XmlHelper.ParseString(myNode, "producerType", out parsedProducerTypeName))
        {
            m_ProducerTypeName = parsedProducerTypeName;
        }

        EProductionState parsedState = EProductionState.CLAIMED;
        if(XmlHelper.ParseEnum<EProductionState>(myNode, "productionState", out parsedState))
        {
            m_ProductionState = parsedState;
        }

        XmlHelper.ParseEnum<EResourceType>( myNode, "resourceType", out m_ResourceType );

        XmlHelper.ParseBool(myNode, "filterEntityId", out m_FilterEntityId);
        XmlHelper.ParseInt(myNode, "entityId", out m_EntityId);
    }
}
