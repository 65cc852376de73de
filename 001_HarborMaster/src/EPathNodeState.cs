/// <summary>
/// Where a node stands in a path search: not reached yet, waiting in the open list, or done.
/// </summary>
public enum EPathNodeState
{
	NONE = 0,
	OPEN,
	CLOSED,
}
