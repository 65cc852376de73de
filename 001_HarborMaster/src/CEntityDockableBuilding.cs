/*
 * Dockable building whose docking and free checks always return true, so selectability rests on
 * the base building.
 */
using System.Reflection;

using UnityEngine;
[Obfuscation(Exclude = true)]
public class CEntityDockableBuilding : CEntityBuilding
{
	public CEntityDockableBuilding()
	{
		
	}
	
	public override bool IsCurrentlySelectable()
	{
		return IsFree() && base.IsCurrentlySelectable();
	}
	
	public bool IsAllowedToDock()
	{
		return true;
	}
	
	public bool IsFree()
	{
		return true;
	}
	
	public override string ToStringDetailed()
	{
		string strRet = base.ToStringDetailed();		
		return strRet;
	}
}
