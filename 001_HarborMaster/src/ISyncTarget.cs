/*
 * Target that exposes a claim position, overhead button presses and info text.
 */
using UnityEngine;
using UnityEngine.UI;

public interface ISyncTarget
{
	Vector3 GetClaimPosition();
	void OnOverheadButtonPressed(string _ElementId, Selectable _Button);
	string ToInfoString();
}
