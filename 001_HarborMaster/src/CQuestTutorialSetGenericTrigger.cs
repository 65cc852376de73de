/*
 * Set and Add execs write the Value input to the named quest trigger, Set absolutely and Add
 * relatively, then fire On Set or On Add.
 */
using Dralavia.VSL;
using Dralavia.Xml;
using EnumExtensions;
using RailWorld;
using UnityEngine;

[VSLNode("Set Generic Trigger", "Tutorial/", IsTriggerNode = true)]
public class CQuestTutorialSetGenericTrigger : CVSLNode
{
    [NodeInputContactField("Trigger")]
    private CStringContact m_inputTriggerName;

    [NodeInputContactField("Value")]
    private CFloatContact m_inputValue;

    [NodeInputContactField("Set")]
    private CExecContact m_inputSet;

    [NodeInputContactField("Add")]
    private CExecContact m_inputAdd;

    [NodeOutputContactField("On Set")]
    private CExecContact m_outputOnSet;

    [NodeOutputContactField("On Add")]
    private CExecContact m_outputOnAdd;

    public override void Initialize(int id, string name)
    {
        base.Initialize(id, name);
        // A default near zero is treated as unset, so an unconnected Value counts as 1 and a plain
        // Add adds 1.
        if (Mathf.Approximately(m_inputValue.DefaultValue, 0f))
        {
            // auto value of 1 
            m_inputValue.DefaultValue = 1f;
        }

        m_inputSet.OnExec += () =>
        {
            CQuestTriggers.Instance.TriggerAbs(m_inputTriggerName.Value, string.Empty, m_inputValue.Value);
            m_outputOnSet.Execute();
        };

        m_inputAdd.OnExec += () =>
        {
            CQuestTriggers.Instance.TriggerRel(m_inputTriggerName.Value, string.Empty, m_inputValue.Value);
            m_outputOnAdd.Execute();
        };
    }
    
    public override void Update()
    {
        base.Update();
    }
}
