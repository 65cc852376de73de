// The data of one event that a CEventNodeBase queues (AddEventData) and hands to ProcessEvent; each node casts it to its own class.
public abstract partial class CEventNodeBase
{
    public interface IEventData
    {
    }
}
