/// <summary>
/// Whether a horse can be sold. The horse answers Success and the sell panel tests OK: both name
/// the same value.
/// </summary>
public enum CanSellHorseResult
{
    Success,
    OK = Success,
    NotSellable
}
