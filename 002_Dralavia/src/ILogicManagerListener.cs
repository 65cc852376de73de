/// <summary>
/// Told by CLogicManager of each step of a logic: added, started, fully up, removed.
/// </summary>
public interface ILogicManagerListener
{
	void OnLogicAction(CLogic _Logic, CommonUnity.CLogicManager.EAction _Action);
}
