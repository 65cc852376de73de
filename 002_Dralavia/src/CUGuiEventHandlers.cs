using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Shared UI event handling: the registered button filters, asked before a button reacts, and the
/// drag events handed on to a parent scroll view.
/// </summary>
public static class CUGuiEventHandlers
{
    private static List<IUGuiButtonFilter> s_ButtonFilters = new List<IUGuiButtonFilter>();

    public static void AddButtonFilter(IUGuiButtonFilter _filter)
    {
        if (_filter != null && !s_ButtonFilters.Contains(_filter))
        {
            s_ButtonFilters.Add(_filter);
        }
    }

    public static void RemoveButtonFilter(IUGuiButtonFilter _filter)
    {
        s_ButtonFilters.Remove(_filter);
    }

    public static void ClearButtonFilters()
    {
        s_ButtonFilters.Clear();
    }

    /// <summary>
    /// An event reaches the button only if every registered filter allows it; with no filters all
    /// events are allowed.
    /// </summary>
    public static bool IsEventAllowed(EventTriggerType _eventType, MonoBehaviour _button, BaseEventData _eventData)
    {
        // A filter may remove itself while it is asked, so a copy is walked.
        foreach (IUGuiButtonFilter filter in s_ButtonFilters.ToArray())
        {
            if (!filter.IsButtonEventAllowed(_eventType, _button))
            {
                CDralaviaDebug.Log("UGui event " + _eventType + " on " + _button.name + " blocked by " + filter.GetButtonFilterDebugInfo());
                return false;
            }
        }
        return true;
    }

    public static void initializePotentialDrag(ScrollRect _scrollRect, PointerEventData _eventData)
    {
        if (_scrollRect != null)
        {
            _scrollRect.OnInitializePotentialDrag(_eventData);
        }
    }

    public static void beginDragHandler(ScrollRect _scrollRect, PointerEventData _eventData)
    {
        if (_scrollRect != null)
        {
            _scrollRect.OnBeginDrag(_eventData);
        }
    }

    public static void dragHandler(ScrollRect _scrollRect, PointerEventData _eventData)
    {
        if (_scrollRect != null)
        {
            _scrollRect.OnDrag(_eventData);
        }
    }

    public static void endDragHandler(ScrollRect _scrollRect, PointerEventData _eventData)
    {
        if (_scrollRect != null)
        {
            _scrollRect.OnEndDrag(_eventData);
        }
    }
}
