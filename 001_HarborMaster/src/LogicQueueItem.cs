using System;

/// <summary>
/// A logic waiting in CLogicQueueManager: its type and the parameters it is started with (may be
/// null).
/// </summary>
public class LogicQueueItem
{
	public Type LogicType;
	public CLogicParams Parameters;
}
