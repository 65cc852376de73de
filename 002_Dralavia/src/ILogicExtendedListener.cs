using System;

/// <summary>
/// A logic listener that is also told of every logic update and of exceptions thrown by logics.
/// OnLogicException returns true when it has handled the exception.
/// </summary>
public interface ILogicExtendedListener : ILogicManagerListener
{
	void OnLogicUpdate(CLogic _Logic);
	void OnLogicPostUpdate(CLogic _Logic);
	bool OnLogicException(Exception _Exception);
}
