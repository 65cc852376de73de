/// <summary>
/// Receives the events of a CDralaviaEventDispatcher.
/// </summary>
public interface IDralaviaEventListener
{
	void OnDralaviaEvent(object aSource, int aEventId, object aEventData);
}
