/*
 * Base for visual script nodes that queue incoming events and handle one event per update. Queuing
 * an event and starting the script each ask the parent container for an update. Update takes the
 * oldest event, asks for another update if more remain, lets the subclass process the event, then
 * fires the OnEvent output.
 */
using System.Collections.Generic;

using Dralavia.VSL;

public abstract partial class CEventNodeBase : CVSLNode
{
    [NodeOutputContactFieldAttribute("OnEvent")]
    protected CExecContact m_OutputContactOnEvent;

    abstract protected void ProcessEvent(IEventData _evt);

    private List<IEventData> m_EventData = new List<IEventData>();

    override public void OnVSLStarted(bool _isNew)
    {
        base.OnVSLStarted(_isNew);

        ParentContainer.NotifyNodeNeedsUpdate(this);
    }

    protected void AddEventData(IEventData _eventData)
    {
        m_EventData.Add(_eventData);
        ParentContainer.NotifyNodeNeedsUpdate(this);
    }

    override public void Update()
    {
        base.Update();
        
        if (m_EventData.Count > 0)
        {
            // call sub node update events
            IEventData eventData = m_EventData[0];
            m_EventData.RemoveAt(0);
            if (m_EventData.Count > 0)
            {
                ParentContainer.NotifyNodeNeedsUpdate(this);
            }

            ProcessEvent(eventData);

            m_OutputContactOnEvent.Execute();
        }
    }
}
