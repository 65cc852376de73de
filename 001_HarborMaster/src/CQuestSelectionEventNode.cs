/*
 * Forwards selection-manager drag start, drag end and empty-click events into the graph as three
 * execution outputs. Each handler records the event kind and entity in a list and asks for an
 * update. Update removes the oldest entry and fires the output that matches its kind. The contacts
 * are bound through field attributes, and OnFinished drops the subscriptions made in Initialize.
 */
using System.Collections.Generic;
using Dralavia.Utils;
using Dralavia.Xml;
using Dralavia.VSL;

[VSLNode("Selection Event", "Events/", IsTriggerNode = true, CreateOutputExecutionNode = false)]
public class CQuestSelectionEventNode : CVSLNode
{
    [NodeOutputContactField("On Drag Start")]
    CExecContact m_OnDragStart;

    [NodeOutputContactField("On Drag End")]
    CExecContact m_OnDragEnd;

    [NodeOutputContactField("On Empty Click")]
    CExecContact m_OnEmptyClick;

    /// <summary>
    /// First-in, first-out list of pending events. Update consumes one entry per call, in arrival
    /// order, and each entry is added together with its own update request.
    /// </summary>
    List<SelectionEventParameters> EventParams = new List<SelectionEventParameters>();

    public override void Initialize(int id, string name)
    {
        base.Initialize(id, name);

        // Initialize reaches CSelectionManager.Instance directly, so the manager has to exist when
        // the node is initialized.
        CSelectionManager.Instance.OnDragStart += OnDragStart;
        CSelectionManager.Instance.OnDragEnd += OnDragEnd;
        CSelectionManager.Instance.onEmptyClick += OnEmptyClick;
    }

    public override void OnFinished()
    {
        base.OnFinished();

        CSelectionManager.Instance.OnDragStart -= OnDragStart;
        CSelectionManager.Instance.OnDragEnd -= OnDragEnd;
        CSelectionManager.Instance.onEmptyClick -= OnEmptyClick;
    }

    void OnEmptyClick(CEntity Entity)
    {
        SelectionEventParameters selectionParams = new SelectionEventParameters();
        selectionParams.Type = SelectionEventType.EmptyClick;
        selectionParams.Entity = Entity;

        EventParams.Add(selectionParams);

        ParentContainer.NotifyNodeNeedsUpdate(this);
    }

    void OnDragStart(CEntity Entity)
    {
        SelectionEventParameters selectionParams = new SelectionEventParameters();
        selectionParams.Type = SelectionEventType.DragStart;
        selectionParams.Entity = Entity;

        EventParams.Add(selectionParams);

        ParentContainer.NotifyNodeNeedsUpdate(this);
    }

    void OnDragEnd(CEntity Entity)
    {
        SelectionEventParameters selectionParams = new SelectionEventParameters();
        selectionParams.Type = SelectionEventType.DragEnd;
        selectionParams.Entity = Entity;

        EventParams.Add(selectionParams);

        ParentContainer.NotifyNodeNeedsUpdate(this);
    }

    public override void Update()
    {
        base.Update();

        if (EventParams.Count > 0)
        {
            SelectionEventParameters toPorcess = EventParams[0];
            EventParams.RemoveAt(0);

            // Example: a drag start followed by a drag end fires On Drag Start on one Update and
            // On Drag End on the next.
            switch (toPorcess.Type)
            {
                case SelectionEventType.DragStart:
                    m_OnDragStart.Execute();
                    break;
                case SelectionEventType.DragEnd:
                    m_OnDragEnd.Execute();
                    break;
                case SelectionEventType.EmptyClick:
                    m_OnEmptyClick.Execute();
                    break;
            }
        }
    }
}
