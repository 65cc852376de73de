/*
 * Building subclass for decorations that adds no behaviour of its own.
 */
using HarborMaster.KPI;

[System.Reflection.Obfuscation(Exclude = true)]
public class CEntityDecoration : CEntityBuilding
{	
    public CEntityDecoration()
        : base()
	{	
	}
}
