/// <summary>
/// Result of a horse sell check; gainedResources is the price paid to the player on selling.
/// </summary>
public class CanSellHorseResultInfo
{
    /// <summary>
    /// The value a sellable horse answers, under the name the breeding screen compares with.
    /// </summary>
    public static class Result
    {
        public const CanSellHorseResult CAN_SELL = CanSellHorseResult.Success;
    }

    public CanSellHorseResult result;
    public CResourceTable gainedResources;

    public CanSellHorseResultInfo(CanSellHorseResult _result, CResourceTable _gainedResources)
    {
        result = _result;
        gainedResources = _gainedResources;
    }
}
