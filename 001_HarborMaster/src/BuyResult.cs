/// <summary>
/// Result of the buy dialog: true when the player pressed the buy button.
/// </summary>
public class BuyResult : CLogicResult
{
    public bool m_Successfull;
}
