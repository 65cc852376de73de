/// <summary>
/// Parameters of the buy dialog: the VC price and the loca id of the description shown.
/// </summary>
public class BuyParameters : CLogicParams
{
    public int VCCosts;
    public int descriptionLocaId;
}
