/*
 * A quest graph node that, on each update, adjusts the player's resources by the amounts in its
 * resource table. The change is tagged with the owning quest's uid and reported as a quest
 * resource adjustment. The table is written into the node's XML and rebuilt from it on load.
 */
using System.Collections.Generic;
using Dralavia.VSL;
using Dralavia.Xml;
using static CRTypes;
using HarborMaster.KPI;
using RailWorld.VSL;

[VSLNode("Adjust Resources", "Quest/")]
public class CQuestAdjustResourcesNode : CVSLNode
{
    public CQuestAdjustResourcesNode() : base()
    {
    }
    
    bool m_Triggered;
    
    protected CResourceTable m_ResourceTable = new CResourceTable();
    
        /// <summary>
    /// Gets the resource table.
    /// </summary>
    public virtual CResourceTable ResourceTable
    {
        get
        {
			return m_ResourceTable;
        }
    }
    
    public override void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
    {
        base.Serialize(myNode, serializedContacts, useReflection);
        this.m_ResourceTable.ToXmlNode(myNode);
    }
    
    public override void DeSerialize(XmlNode myNode)
    {
        base.DeSerialize(myNode);
        // Replaces the table with a new one built from the XML, so nothing set before loading
        // carries over.
        this.m_ResourceTable = new CResourceTable(myNode);
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();
        this.AdjustResources();
    }

    /// <summary>
    /// Reads through the virtual ResourceTable property, so a derived node that overrides that
    /// property changes which amounts are applied.
    /// </summary>
    protected virtual void AdjustResources()
    {
        // The cast requires the parent container to be a CRailWorldNodeContainer; any other
        // container type makes it throw.
        var quest = ((CRailWorldNodeContainer)base.ParentContainer).Quest;
        var items = this.ResourceTable.GenerateResourceItems();
        CPlayerManager.Instance.AdjustResourceAmount(items, true, 
            new CResourceKPI(HarborMaster.KPI.EKPIReason.REASON_QUEST,quest.uid));
        CPlayerManager.Instance.NotifyResourceGenerated(EResourceGenerationCause.QuestResourceAdjusted, items);
    }
}
