/*
 * Holds a copy of a Unity Touch's position, delta, phase, tap count and finger id, filled field by
 * field by CopyFrom.
 */
using UnityEngine;
using UnityEngine.Events;


public struct SInputTouch
{
    public Vector2 position;
    public Vector2 deltaPosition;
    public TouchPhase phase;
    public int tapCount;
    public int fingerId;


    public void CopyFrom(Touch _touch)
    {
        position = _touch.position;
        deltaPosition = _touch.deltaPosition;
        phase = _touch.phase;
        tapCount = _touch.tapCount;
        fingerId = _touch.fingerId;
    }


    public override string ToString()
    {
        // Shows only position and delta; phase, tap count and finger id are left out.
        return "p: "  + position + " d: " + deltaPosition;
    }
}
