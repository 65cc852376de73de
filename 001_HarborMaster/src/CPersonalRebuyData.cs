/// <summary>
/// Holds the cost table and time span for rebuying a personal.
/// </summary>
public class CPersonalRebuyData
{
    public CResourceTable m_Cost = new CResourceTable();
    public STimeSpan m_Time = new STimeSpan(0);
}
