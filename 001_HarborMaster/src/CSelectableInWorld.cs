/*
 * Selection event kind paired with the entity it concerns, passed as one value.
 */
using UnityEngine;
using System;

public enum SelectionEventType
{
	DragStart,
	DragEnd,
	EmptyClick
}


public struct SelectionEventParameters
{
	public SelectionEventType Type;
	public CEntity Entity;
}
