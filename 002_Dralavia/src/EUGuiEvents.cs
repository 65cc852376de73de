using System;

/// <summary>
/// Flags of the UI events a screen routes to its logic. Bit i stands for the EventTriggerType
/// with value i (PointerDown 2, PointerUp 3, PointerClick 4, BeginDrag 13, EndDrag 14).
/// DisableClick lies above those bits and only suppresses the click listener.
/// </summary>
[Flags]
public enum EUGuiEvents
{
	NONE = 0,
	Down = 1 << 2,
	POINTER_DOWN = Down,
	INPUT_DOWN = Down,
	EB_RELEASED = 1 << 3,
	BUTTONRELEASED = EB_RELEASED,
	OnClick = 1 << 4,
	BeginDrag = 1 << 13,
	EndDrag = 1 << 14,
	DisableClick = 1 << 24,
	IGNORE_ONCLICK = DisableClick
}
