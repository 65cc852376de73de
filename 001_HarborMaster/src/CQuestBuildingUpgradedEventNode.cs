/*
 * An event node that records building upgrade events from the entity manager and reports them one
 * at a time on later updates. Each recorded upgrade provides the entity's class name, building id,
 * new stage and whether that stage is the last. An optional input restricts reporting to
 * decorations. The handler is attached in Initialize and detached in OnFinished.
 */
using Dralavia.VSL;
using RailWorld.VSL;
using System.Collections.Generic;

[VSLNode("Building Upgraded Event", "Events/", IsTriggerNode=true)]
[NodeInputContact("Filter Decorations", typeof(CBoolContact))]
[NodeOutputContact("ClassName", typeof(CStringContact))]
[NodeOutputContact("Building ID", typeof(CIntContact))]
[NodeOutputContact("Stage", typeof(CIntContact))]
[NodeOutputContact("Is Max Stage", typeof(CBoolContact))]
public class CQuestBuildingUpgradedEventNode : CVSLNode
{
    /// <summary>
    /// FIFO of pending upgrades. The event handler appends to it and Update removes one entry from
    /// the front, so upgrades are reported in arrival order.
    /// </summary>
    List<BuildingUpgradedInfo> m_Buildings = new List<BuildingUpgradedInfo>();

	public CQuestBuildingUpgradedEventNode()
		: base()
	{
	}

	private void OnStationaryUpgraded(CEntityStationary stationary, int oldStage, int newStage)
	{
		// The filter is read when the event fires, not when the entry is reported, so later
		// changes to the input do not affect upgrades already queued.
		var filterContact = this.GetInput("Filter Decorations") as CBoolContact;
		bool filterDecorations = false;
		if (filterContact != null)
		{
			filterDecorations = filterContact.Value;
		}
        
        // With filtering off every upgraded stationary is queued; with it on only
        // CEntityDecoration instances are queued and the rest are dropped.
        if (filterDecorations == false || stationary is CEntityDecoration)
        {
            m_Buildings.Add(new BuildingUpgradedInfo { Stationary = stationary, OldStage = oldStage, NewStage = newStage });
            ParentContainer.NotifyNodeNeedsUpdate(this);
        }
	}

	public override void Initialize(int id, string name)
	{
		base.Initialize(id, name);

		if (CEntityManager.Instance != null)
		{
            CEntityManager.Instance.OnBuildingUpgraded += OnStationaryUpgraded;
		}
	}

	public override void OnFinished()
	{
		if (CEntityManager.Instance != null)
		{
            CEntityManager.Instance.OnBuildingUpgraded -= OnStationaryUpgraded;
		}

		base.OnFinished();
	}
	
	// Update is called once per frame
	public override void Update()
	{
		base.Update();

		var classNameResultContact = this.GetOutput("ClassName") as CGenericNodeContactValue<string>;
        var buildingIdResultContact = this.GetOutput("Building ID") as CGenericNodeContactValue<int>;
        var stageResultContact = this.GetOutput("Stage") as CGenericNodeContactValue<int>;
        var isMaxStageResultContact = this.GetOutput("Is Max Stage") as CBoolContact;
        
        // Only one entry is consumed per update. Three upgrades arriving together need three
        // updates, and each of them asked the container once for an update.
        if (m_Buildings.Count > 0)
        {
            var upgradeInfo = m_Buildings[0];
            m_Buildings.RemoveAt(0);
            
            if (classNameResultContact != null)
            {
                classNameResultContact.Value = upgradeInfo.Stationary.GetType().Name;
            }

            if (buildingIdResultContact != null)
            {
                buildingIdResultContact.Value = upgradeInfo.Stationary.DescriptionContainer.Id;
            }
            
            if (stageResultContact != null)
            {
                stageResultContact.Value = upgradeInfo.NewStage;
            }
            
            if (isMaxStageResultContact != null)
            {
                // True when the new stage is the last index of the stage array. Example: with 4
                // stages, NewStage 3 gives true and NewStage 2 gives false.
                isMaxStageResultContact.Value = upgradeInfo.NewStage == upgradeInfo.Stationary.DescriptionContainer.StationaryDescription.m_Stages.Length - 1;
            }
        }
        else
        {
            // With nothing queued, the outputs are reset to empty, -1, -1 and false, so a report
            // does not linger into the next update.
            if (classNameResultContact != null)
            {
                classNameResultContact.Value = string.Empty;
            }

            if (buildingIdResultContact != null)
            {
                buildingIdResultContact.Value = -1;
            }
            
            if (stageResultContact != null)
            {
                stageResultContact.Value = -1;
            }
            
            if (isMaxStageResultContact != null)
            {
                isMaxStageResultContact.Value = false;
            }
        }
	}
}
