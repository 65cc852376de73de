/*
 * A graph node that counts stationary entities with a given building id, optionally filtered by a
 * stage range and a minimum prestige level, and writes the count to its Count output. When event
 * triggering is on, entity add, remove, upgrade and level-change events ask the parent container
 * to update the node, which recounts. Handlers are attached in Initialize and detached in
 * OnFinished. All filter settings round-trip through XML attributes.
 */
using System;
using Dralavia.VSL;
using static CRTypes;
using RailWorld.VSL;
using Dralavia.Xml;
using System.Collections.Generic;

[VSLNode("Building Count", "Value Provider/")]
[NodeOutputContact("Count", typeof(CIntContact))]
[Obsolete("Use CQuestForEachBuildingNode and manual counting of the desired values instead")]
public class CQuestBuildingCountNode : CVSLNode
{
    public CQuestBuildingCountNode() : base()
    {
    }

    /// <summary>
    /// Only checked in Initialize, so changing it afterwards neither adds nor removes event
    /// subscriptions.
    /// </summary>
    public bool TriggerOnEvents = true;

    public int BuildingId
    {
        get;
        set;
    }

    public bool FilterStage
    {
        get;
        set;
    }    

    private int m_MinStage;
    public int MinStage
    {
        get
        {
            return m_MinStage;
        }
        set
        {
            m_MinStage = value;
        }
    }

    private int m_MaxStage;
    public int MaxStage
    {
        get
        {
            return m_MaxStage;
        }
        set
        {
            m_MaxStage = value;
        }
    }

    public bool FilterPrestigeLevel
    {
        get;
        set;
    }    

    private int m_MinPrestigeLevel;
    public int MinPrestigeLevel
    {
        get
        {
            return m_MinPrestigeLevel;
        }
        set
        {
            m_MinPrestigeLevel = value;
        }
    }

    public override void Initialize(int id, string name)
    {
        base.Initialize(id, name);

        // If the entity manager does not exist yet at initialization, no handlers are attached and
        // the count refreshes only on updates from other causes.
        if (TriggerOnEvents && CEntityManager.Instance != null)
        {
            CEntityManager.Instance.OnEntityAdded += OnEntityAdded;
            CEntityManager.Instance.OnEntityRemoved += OnEntityRemoved;
            CEntityManager.Instance.OnBuildingUpgraded += OnBuildingUpgraded;
            CEntityManager.Instance.OnEntityLevelChanged += OnBuildingPrestigeLevelChanged;
        }
    }

    public override void OnFinished()
    {
        // Removes all four handlers without checking TriggerOnEvents; removing a delegate that was
        // never added leaves the event unchanged.
        if (CEntityManager.Instance != null)
        {
            CEntityManager.Instance.OnEntityAdded -= OnEntityAdded;
            CEntityManager.Instance.OnEntityRemoved -= OnEntityRemoved;
            CEntityManager.Instance.OnBuildingUpgraded -= OnBuildingUpgraded;
            CEntityManager.Instance.OnEntityLevelChanged -= OnBuildingPrestigeLevelChanged;
        }

        base.OnFinished();
    }
 
    /// <summary>
    /// Non-stationary entities cannot affect the count, so they do not trigger a recount.
    /// </summary>
    void OnEntityAdded(CEntity _entity)
    {
        if (_entity is CEntityStationary)
        {
            base.ParentContainer.NotifyNodeNeedsUpdate(this);
        }
    }

    void OnEntityRemoved(CEntity _entity)
    {
        if (_entity is CEntityStationary)
        {
            base.ParentContainer.NotifyNodeNeedsUpdate(this);
        }
    }

    /// <summary>
    /// No type check is needed here because the event only reports buildings.
    /// </summary>
    void OnBuildingUpgraded(CEntityBuilding _entity, int _oldStage, int _newStage)
    {
        base.ParentContainer.NotifyNodeNeedsUpdate(this);
    }

    void OnBuildingPrestigeLevelChanged(CEntity _entity, int _oldStage, int _newStage)
    {
        if (_entity is CEntityStationary)
        {
            base.ParentContainer.NotifyNodeNeedsUpdate(this);
        }
    }
	
    // Update is called once per frame
    public override void Update()
    {
        base.Update();

        // Count accumulates into this shared field, so it must be reset before each pass over the
        // entities.
        m_TmpCount = 0;

        CEntityManager.Instance.ForEachEntityOfType<CEntityStationary>(Count);

        // If the output is not an int-valued contact, the count is computed but not published.
        var outputContact = this.GetOutput("Count") as CGenericNodeContactValue<int>;
        if (outputContact != null)
        {
            outputContact.Value = this.m_TmpCount;
        }
    }

    /// <summary>
    /// Filters are applied in order: building id, then prestige level, then stage. The stage range
    /// is inclusive. Example: MinStage 1 and MaxStage 3 count a building at stage 3 but skip one at
    /// stage 4. Filtering stages with both bounds left at 0 counts only stage 0.
    /// </summary>
    void Count(CEntityStationary ent)
    {
        if (ent.DescriptionContainer.Id != this.BuildingId)
        {
            return;
        }

        if (this.FilterPrestigeLevel)
        {
            // Prestige is held as XP from the building parts and converted to a level through the
            // static level table before comparing with MinPrestigeLevel.
            int levelXp = ent.GetBuildingPrestige(ent.BuildingParts);
            int currentLevel = CStaticDataManager.Instance.GetBuildingLevelTable().GetLevelByXP(levelXp);
            if (currentLevel < this.MinPrestigeLevel)
            {
                return;
            }
        }

        if (this.FilterStage)
        {
            if (ent.CurrentStage < MinStage || ent.CurrentStage > MaxStage)
            {
                return;
            }
        }

        m_TmpCount += 1;
    }
    
    public override void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
    {
        base.Serialize(myNode, serializedContacts, useReflection);

        // Every setting is written as a string attribute; maxStage goes through XmlHelper but
        // lands in the same attribute form.
        var attribute = new XmlAttribute(myNode);
        attribute.Name = "triggerOnEvents";
        attribute.InnerText = this.TriggerOnEvents.ToString();
        myNode.AddAttribute(attribute);

        attribute = new XmlAttribute(myNode);
        attribute.Name = "buildingId";
        attribute.InnerText = this.BuildingId.ToString();
        myNode.AddAttribute(attribute);

        attribute = new XmlAttribute(myNode);
        attribute.Name = "filterStage";
        attribute.InnerText = this.FilterStage.ToString();
        myNode.AddAttribute(attribute);

        attribute = new XmlAttribute(myNode);
        attribute.Name = "minStage";
        attribute.InnerText = this.MinStage.ToString();
        myNode.AddAttribute(attribute);

        XmlHelper.AddAttribute(myNode, "maxStage", this.MaxStage.ToString());

        attribute = new XmlAttribute(myNode);
        attribute.Name = "filterPrestigeLevel";
        attribute.InnerText = this.FilterPrestigeLevel.ToString();
        myNode.AddAttribute(attribute);
        
        attribute = new XmlAttribute(myNode);
        attribute.Name = "minPrestigeLevel";
        attribute.InnerText = this.MinPrestigeLevel.ToString();
        myNode.AddAttribute(attribute);
   }
    
    public override void DeSerialize(XmlNode myNode)
    {
        base.DeSerialize(myNode);

        // Each attribute is optional, and a missing one leaves that property at its current value.
        // The out variables are reused, so only values from successful parses are assigned.
        int integerValue = 0;
        if (XmlHelper.ParseInt(myNode, "buildingId", out integerValue))
        {
            this.BuildingId = integerValue;
        }
        bool boolValue = false;
        if (XmlHelper.ParseBool(myNode, "filterStage", out boolValue))
        {
            this.FilterStage = boolValue;
        }
        if (XmlHelper.ParseBool(myNode, "triggerOnEvents", out boolValue))
        {
            this.TriggerOnEvents = boolValue;
        }
        if (XmlHelper.ParseInt(myNode, "minStage", out integerValue))
        {
            this.MinStage = integerValue;
        }
        if (XmlHelper.ParseInt(myNode, "maxStage", out integerValue))
        {
            this.MaxStage = integerValue;
        }
        if (XmlHelper.ParseBool(myNode, "filterPrestigeLevel", out boolValue))
        {
            this.FilterPrestigeLevel = boolValue;
        }
        if (XmlHelper.ParseInt(myNode, "minPrestigeLevel", out integerValue))
        {
            this.MinPrestigeLevel = integerValue;
        }
    }
    
    /// <summary>
    /// Running total filled by Count during a single Update pass.
    /// </summary>
    int m_TmpCount;
}
