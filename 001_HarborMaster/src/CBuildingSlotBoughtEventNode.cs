/*
 * Visual scripting trigger node that fires when a slot is bought on a stationary entity that
 * passes the node's entity filter. While the game runs it subscribes to the entity manager's
 * slot-bought event and queues one event record per matching purchase. When a queued record is
 * processed, its slot id and slot type are written to the two output contacts.
 */
using UnityEngine;

using Dralavia.VSL;
using System;

[VSLNode("Building Slot Bought Event", "Events/", IsTriggerNode = true, CreateOutputExecutionNode = false)]
public class CBuildingSlotBoughtEventNode : CEntityEventNodeBase
{
    //output fields
    [NodeOutputContactField("Slot Type")]
    private CIntContact m_OutputContactSlotType = null;
    
    [NodeOutputContactField("Slot Id")]
    private CIntContact m_OutputContactSlotId = null;



    public class CSlotBoughtEventData : CEntityEventData
    {
        public int slotId;
        public CRTypes.ESlotType SlotType;

        public CSlotBoughtEventData(CEntityStationary _Building, int _slotId, CRTypes.ESlotType _slotType) : base(_Building)
        {
            slotId = _slotId;
            SlotType = _slotType;
        }
    }

    
    public override void Initialize(int id, string name)
    {
        base.Initialize(id, name);

        // Subscribes only in play mode, so nodes that exist outside play mode do not hook into the
        // entity manager.
        if (Application.isPlaying)
        {
            CEntityManager.Instance.OnEntitySlotBought += OnEntitySlotBought;
        }
    }

    public override void OnFinished()
    {
        base.OnFinished();

        // Guarded because the manager instance may already be null when the node finishes.
        if (CEntityManager.Instance != null)
        {
            CEntityManager.Instance.OnEntitySlotBought -= OnEntitySlotBought;
        }
    }


    #region event stuff
    private void OnEntitySlotBought(CEntity _entity, int _slotId, CRTypes.ESlotType _slotType)
    {
        CEntityStationary building = _entity as CEntityStationary;
        // Entities that are not stationary are ignored.
        if (building == null)
            return;

        if (EntityMatchesFilter(building))
        {
            CSlotBoughtEventData data = new CSlotBoughtEventData(building, _slotId, _slotType);
            AddEventData(data);
        }
    }

    protected override void ProcessEvent(IEventData _evt)
    {
        base.ProcessEvent(_evt);
        CSlotBoughtEventData data = (CSlotBoughtEventData)_evt;
        m_OutputContactSlotId.Value = data.slotId;
        // The slot type is output as its integer enum value.
        m_OutputContactSlotType.Value = (int)data.SlotType;
    }
    #endregion
}
