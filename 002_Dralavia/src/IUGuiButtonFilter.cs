using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A filter that decides which UI buttons may react to an event (e.g. a tutorial that only lets
/// the player press the button its arrow points at). Registered with CUGuiEventHandlers.
/// </summary>
public interface IUGuiButtonFilter
{
    bool IsButtonEventAllowed(EventTriggerType EventType, MonoBehaviour Button);
    string GetButtonFilterDebugInfo();
}
