/// <summary>
/// Input for the naming popup; objHorse is required, and by default naming is followed by buying.
/// </summary>
public class CNameHorseParams : CLogicParams
{
	public CCombinedGuiHorseShopComponent parentHorseShop;
	public CEntityHorse objHorse;
	public CConstructionDescription constDesc;
	public CResourceTable horseCostTable;
	public bool performBuyAfterNaming = true;
}
