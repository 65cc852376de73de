/*
 * Building whose selectability follows one static flag shared by all instances, false by default.
 */
using UnityEngine;


public class CEntityUnmoveable : CEntityBuilding
{
	static public bool m_bMoveable = false;

	static CEntityUnmoveable()  
	{
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
	}

	override public bool IsCurrentlySelectable()
	{
		return m_bMoveable;
	}
}
