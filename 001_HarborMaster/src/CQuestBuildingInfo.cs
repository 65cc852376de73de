/*
 * A value-provider node that exposes a stationary entity's uid, entity id, level and current stage
 * on separate integer outputs.
 */
using Dralavia.VSL;
using RailWorld.VSL;

[VSLNode("Building Info", "Value Provider/")]
public class CQuestBuildingInfo : CVSLNode
{
    public CQuestBuildingInfo() : base()
    {
    }

    [NodeInputContactField("Entity")]
    CEntityContact m_Building;

    [NodeOutputContactField("UID")]
    CIntContact m_UIDContact;

    [NodeOutputContactField("ID")]
    CIntContact m_IDContact;

    [NodeOutputContactField("Prestige Level")]
    CIntContact m_LevelContact;

    [NodeOutputContactField("Stage")]
    CIntContact m_StageContact;

    public override void Update()
    {
        base.Update();
        // When the input is empty or not a stationary entity, all four outputs keep whatever
        // values they held before.
        if (m_Building.Value != null && m_Building.Value is CEntityStationary)
        {
            var stationary = (CEntityStationary)m_Building.Value;
            m_LevelContact.Value = stationary.Level;
            m_StageContact.Value = stationary.CurrentStage;
            m_UIDContact.Value = stationary.uid;
            m_IDContact.Value = stationary.EntityId;
        }
    }
}
