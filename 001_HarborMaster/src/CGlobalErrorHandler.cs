using HarborMaster;
using Dralavia.Logging;
using System;
using UnityEngine;


/// <summary>
/// Turns unhandled logic exceptions and Unity exception logs into a disabled game service and an
/// error screen.
/// </summary>
public class CGlobalErrorHandler :

    ILogicExtendedListener,
    ILogicManagerListener

{


    /// <summary>
    /// Init has to run after CLogicManager exists, otherwise only the Unity log hook is set up.
    /// </summary>
    public void Init()
    {
        Application.RegisterLogCallback(OnUnityLog);

        if (CLogicManager.Instance != null)
        {
            CLogicManager.Instance.AddListener(this);
        }
        else
        {
            CDralaviaDebug.LogWarning("Cannot register as CLogicManager error listener, because CLogicManager is not yet present!");
        }
    }


    #region ILogicExtendedListener
    public bool OnLogicException(Exception _Exception)
    {
        CDralaviaDebug.LogError("Unhandled Exception: " + _Exception, CDralaviaLogType.SCREEN);
        HandleUnhandledException(_Exception.ToString());
        // Returning true reports the exception as handled to the logic manager.
        return true;
    }
    #endregion

    #region ILogicListener

    public void OnLogicPostUpdate(CLogic _Logic) { }
    public void OnLogicUpdate(CLogic _Logic) { }
    public void OnLogicAction(CLogic _Logic, CLogicManager.EAction _Action) { }

    #endregion

    public void OnUnityLog(string logString, string stackTrace, LogType type)
    {
        // Exceptions are sent to the HTTP log only while the HTTP log manager exists.
        if (type == LogType.Exception && CHTTPLogManager.Instance != null)
        {
            string message = logString + "\n" + stackTrace;
            CGameServiceHelper.HTTPLogError(message, true);
        }


        // Handle Unity exceptions.
        if (type == LogType.Exception)
        {
            // Unity guarantees to call this back ONLY on the main thread.
            // So this is guaranteed to run on the main thread.

            // Some monos, for example the one in_App_AMAZON.app, create excessive amount of exceptions while booting up (#2983).
            // The repeated exceptions just spam the DRALAVIA log and make it unreadable, so lets get rid of this behaviour
            Application.RegisterLogCallback(null);

            // Because the callback was removed above, only the first Unity exception reaches this
            // point until Init runs again.
            HandleUnhandledException(logString + "\n" + stackTrace);
        }
    }

    /// <summary>
    /// Safe to call repeatedly: when an error screen already exists no second one is added, though
    /// the service state is still set to disabled.
    /// </summary>
    private void HandleUnhandledException(string stackTrace)
    {
        // Update GSM state.
        if (CGameServiceManager.Instance != null)
        {
            CGameServiceManager.Instance.state = EGameServiceState.DISABLED;
        }

        // Show the error screen, if we are in a state where we can do that.
        if (CLogicManager.Instance != null)
        {
            if (CLogicManager.Instance.GetLogic<CErrorScreen>() != null) { return; }

            CErrorScreenParams errorScreenParams = new CErrorScreenParams(null, stackTrace);
            // Added as exclusive so the error screen replaces the running logic.
            CLogicManager.Instance.AddLogicExclusive<CErrorScreen>(errorScreenParams);
        }
    }
}
