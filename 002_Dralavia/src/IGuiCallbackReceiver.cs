using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Receives the GUI events a CGuiCallbackReceiver relays from its screen.
/// </summary>
public interface IGuiCallbackReceiver
{
	void OnGuiEvent(string _EventName, bool _bEventBegin);
	void OnUGuiEvent(EventTriggerType _EventType, Selectable _Selectable);
	void OnGuiButtonEvent(CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier);
}
