/*
 * Turns entity level changes reported by CEntityManager into trigger events for a visual scripting
 * graph. Initialize subscribes only while the application is playing. OnEntityLevelChanged queues
 * a CLevelUpEventData for each entity that passes the base filter. ProcessEvent later copies the
 * queued old and new levels to the two output contacts, and OnFinished unsubscribes.
 */
using System;
using UnityEngine;
using Dralavia.VSL;

[VSLNode("Entity Level Up Event", "Events/", IsTriggerNode = true, CreateOutputExecutionNode = false)]
public class CEntityLevelUpEventNode : CEntityEventNodeBase
{
    public class CLevelUpEventData : CEntityEventData
    {
        public int oldLevel;

        public int newLevel;

        public CLevelUpEventData(CEntity _entity, int _oldLevel, int _newLevel)
            : base(_entity)
        {
            oldLevel = _oldLevel;
            newLevel = _newLevel;
        }
    }

    [NodeOutputContactField("Old Level")]
    private CIntContact m_OutputContactOldLevel;

    [NodeOutputContactField("New Level")]
    private CIntContact m_OutputContactNewLevel;

    public override void Initialize(int id, string name)
    {
        base.Initialize(id, name);
        if (Application.isPlaying)
        {
            CEntityManager.Instance.OnEntityLevelChanged += new Action<CEntity, int, int>(OnEntityLevelChanged);
        }
    }

    public override void OnFinished()
    {
        base.OnFinished();
        if (CEntityManager.Instance != null)
        {
            // A new delegate for the same method on the same instance compares equal to the one
            // added in Initialize, so this removes that subscription.
            CEntityManager.Instance.OnEntityLevelChanged -= new Action<CEntity, int, int>(OnEntityLevelChanged);
        }
    }

    private void OnEntityLevelChanged(CEntity _entity, int _oldLevel, int _newLevel)
    {
        if (EntityMatchesFilter(_entity))
        {
            CLevelUpEventData cEvt = new CLevelUpEventData(_entity, _oldLevel, _newLevel);
            AddEventData(cEvt);
        }
    }

    protected override void ProcessEvent(IEventData _evt)
    {
        base.ProcessEvent(_evt);
        // If an event of another type reaches this node, this cast throws InvalidCastException.
        CLevelUpEventData cLevelUpEventData = (CLevelUpEventData)_evt;
        m_OutputContactOldLevel.Value = cLevelUpEventData.oldLevel;
        m_OutputContactNewLevel.Value = cLevelUpEventData.newLevel;
    }
}
