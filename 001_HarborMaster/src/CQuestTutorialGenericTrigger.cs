/*
 * Waits until a named quest trigger reaches a count, then sets Triggered and fires OnTrigger.
 * Completion comes either from a single poll of CQuestTriggers on the first Update (skipped when
 * EventOnly is set), or from the TriggerReceivers event. That event calls OnGenericTrigger, which
 * requests another Update. Reset clears both flags and subscribes again so the node can fire
 * again; only the completion flag is saved.
 */
using Dralavia.VSL;
using Dralavia.Xml;
using EnumExtensions;
using UnityEngine;
using RailWorld;


[NodeOutputContact("OnTrigger", typeof(CExecContact))]
[NodeOutputContact("Triggered", typeof(CBoolContact))]
[NodeInputContact("Reset", typeof(CExecContact))]
[VSLNode("Wait for Generic Trigger", "Tutorial/")]
public class CQuestTutorialGenericTrigger : CQuestTutorialNode
{
    /// <summary>
    /// Means the poll has been done; m_TransitionFinished means the condition has actually been
    /// met.
    /// </summary>
    private bool m_Triggered = false;
    private string m_TriggerName = "NOT SET";
    /// <summary>
    /// Threshold that a trigger value must reach; it defaults to 1.
    /// </summary>
    private float m_Count = 1;
    private bool m_EventOnly = false;
    bool m_TransitionFinished = false;

    public bool Triggered
    {
        get { return m_Triggered; }
        set { m_Triggered = value; }
    }

    public string TriggerName
    {
        get { return m_TriggerName; }
        set { m_TriggerName = value; }
    }

    public float Count
    {
        get { return m_Count; }
        set { m_Count = value; }
    }

    public bool EventOnly
    {
        get { return m_EventOnly; }
        set { m_EventOnly = value; }
    }

    public override void Initialize(int id, string name)
    {
        base.Initialize(id, name);
        if(CQuestTriggers.Instance != null)
        {
            CQuestTriggers.Instance.TriggerReceivers += OnGenericTrigger;
        }

        CExecContact resetInput = GetInput("Reset") as CExecContact;
        if(resetInput != null)
        {
            resetInput.OnExec += Reset;
        }
        resetInput.UpdateNode = false;
    }

    public void Reset()
    {
        m_Triggered = false;
        m_TransitionFinished = false;

        if (CQuestTriggers.Instance != null)
        {
            CQuestTriggers.Instance.TriggerReceivers -= OnGenericTrigger;
            // Removing before adding leaves exactly one subscription, whether or not the node was
            // still subscribed.
            CQuestTriggers.Instance.TriggerReceivers += OnGenericTrigger;
        }

        if(TriggerSaving)
        {
            ParentContainer.SetDirty();
        }
    }

    public override void Update()
    {
        base.Update();

        CBoolContact triggeredOutput = GetOutput("Triggered") as CBoolContact;
        CExecContact execOutput = GetOutput("OnTrigger") as CExecContact;

        // The poll happens at most once per reset: m_Triggered is set whether or not the check
        // passed, so later progress only arrives through OnGenericTrigger.
        if(!m_Triggered)
        {
            if(!EventOnly && !m_TransitionFinished && CQuestTriggers.Instance.CheckTriggered(m_TriggerName, m_Count))
            {
                m_TransitionFinished = true;
                if(TriggerSaving)
                {
                    ParentContainer.SetDirty();
                }
            }
            m_Triggered = true;
        }

        if(m_Triggered && m_TransitionFinished)
        {
            // After completion the node stops listening, and the Triggered and OnTrigger outputs
            // are set on each Update while both flags hold.
            CQuestTriggers.Instance.TriggerReceivers -= OnGenericTrigger;
            triggeredOutput.Value = true;
            execOutput.Execute();
        }
        else
        {
            // Until the condition is met, Triggered is kept false.
            triggeredOutput.Value = false;
        }
      
    }

    public override void OnFinished()
    {
        CQuestTriggers.Instance.TriggerReceivers -= OnGenericTrigger;
        base.OnFinished();
    }


    void OnGenericTrigger(string _TriggerName, float _Value)
    {
        // The name must match exactly. Approximately also accepts values a float rounding step
        // below the count, so a count of 3 matches 2.9999999.
        if (_TriggerName == m_TriggerName && (_Value >= m_Count || Mathf.Approximately(m_Count, _Value)))
        {
            m_Triggered = true;
            m_TransitionFinished = true;
            ParentContainer.NotifyNodeNeedsUpdate(this);
            CDralaviaDebug.Log("OnGenericTrigger: " + _TriggerName + " Value: " + _Value);
            if(TriggerSaving)
            {
                ParentContainer.SetDirty();
            }
        }
    }

    public override void Serialize(XmlNode myNode, System.Collections.Generic.Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
    {
        base.Serialize(myNode, serializedContacts, useReflection);
        XmlHelper.AddAttribute(myNode, "trigger", m_TriggerName);
        XmlHelper.AddAttribute(myNode, "count", m_Count.ToString());
        XmlHelper.AddAttribute(myNode, "event", m_EventOnly.ToString());
    }

    public override void DeSerialize(XmlNode myNode)
    {
        base.DeSerialize(myNode);
        string str;
        if (XmlHelper.ParseString(myNode, "trigger", out str))
        {
            m_TriggerName = str;
        }


        float f = 0;
        // A missing count attribute keeps the default of 1.
        if (XmlHelper.ParseFloat(myNode, "count", out f))
        {
            m_Count= f;
        }

        bool b = false;
        if(XmlHelper.ParseBool(myNode, "event", out b))
        {
            m_EventOnly = b;
        }
    }


    public override void SerializeToSavegame(IVSLSerializable serialized)
    {
        serialized.Set("t", m_TransitionFinished);
    }

    public override void DeSerializeFromSaveGame(IVSLSerializable serialized)
    {
        // Loading sets m_Triggered from the same flag, so a saved false makes the next Update poll
        // again.
        m_TransitionFinished = serialized.GetBool("t");
        m_Triggered = m_TransitionFinished;
    }

    public override bool HasSavegameSerialization
    {
        get { return true; }
    }
}
