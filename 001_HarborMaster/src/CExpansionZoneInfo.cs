/*
 * Plain record of an expansion zone's description, visual, grid position and area.
 */
using UnityEngine;

public class CExpansionZoneInfo
{
	public CEntityDescriptionExpansionZone Description;
	public CVisualStationary Visual;
	public SGridPos GridPosition;
	public Rect GridArea;
}
