using System;

using Dralavia.Http;

using UnityEngine;
using SimpleJSON;

using Dralavia;

namespace HarborMaster
{
/// <summary>
/// Builds the endpoint URI, numbers requests, and owns the single recoverable-error popup for all
/// requests.
/// </summary>
public class CHTTPGameService : IGameService
{
    string                  m_serviceUri;

    /// <summary>
    // Currently if pending request is active we might show wait warning dialog.
    // We store http request handle to be able to check if it's our own request
    // completed and we can hide ourWait warning dialog.
    // It might help if other long waiting request is completing first and it is too soon
    //  to  hide our Wait warning dialog.
    /// <summary>
    long                    m_RetryWarningRequestUID = -1;

    // ========================================

    public CHTTPGameService()
    {
    }

    // ========================================

    public String GetServiceUri()
    {
        return m_serviceUri;
    }

    public void ReInit()
    {
        // Must run before any request is created; until then GetServiceUri returns null.
        m_serviceUri = CBackendServicesManager.Instance.servicesBaseUrl + "/gameService.php";
        
		if (!CRGlobals.SOLLAFEN_CONNECTION_ENABLED)
            m_serviceUri += "?debugid=1";
        
    }

    // ============================================================
    public void Update(float _timeElapsed)
    {
    }

    public IGameServiceRequest CreateRequest()
    {
        return new CHTTPGameServiceRequest(this);
    }

    /// <summary>
    // Once temporary server or connection error is triggered show Wait/warning dialog
    /// <summary>
    public void AddRequestRetryWarning(CHttpRequest2 _request)
    {
        // The latest warning request replaces any earlier one. Only its completion hides the
        // popup.
        m_RetryWarningRequestUID = _request.uid;

        // In tutorial chapter 1 and 2 server responses are predefined to speed up QA time.
        // We don't expect any errors here and we are in situation with false error state
        // server or connection intermittent errors are not expacted to change quest's flow.
        // Restrict error state to show up in tutorial.
        bool allowErr = true;
        // If there is no quest manager, errors are allowed to show.
        if (CQuestManager.Instance != null && !CQuestManager.Instance.IsTutorialCompleted())
            allowErr = false;

        // Checking by logic name keeps a second popup from stacking while one is queued or active.
        if (allowErr && !CLogicQueueManager.Instance.IsLogicQueuedOrActive("RecoverableErrorInfo"))
        {
            string text = CDralaviaLocaManager.GetInstance().Get(11410, -50);

            CWaitingInfoPopupParams waitParams = new CWaitingInfoPopupParams("RecoverableErrorInfo", text);
            CLogicManager.Instance.AddLogicExclusive<CWaitingInfoPopup>(waitParams);
        }
    }

    /// <summary>
    // Called on any http request to check if it's last request with temporary errors.
    // We hide warning dialog only if it's the same http request which shows the dialog.
    /// <summary>
    public void RemoveRequestRetryWarning(CHttpRequest2 _request)
    {
        // Completion of any other request leaves the popup open.
        if (m_RetryWarningRequestUID == _request.uid)
        {
            CDralaviaDebug.LogError("Recovered from temporary error!");

            m_RetryWarningRequestUID = -1;
            if (CLogicQueueManager.Instance.IsLogicQueuedOrActive("RecoverableErrorInfo"))
                CLogicQueueManager.Instance.RemoveQueuedOrActiveLogic("RecoverableErrorInfo");
        }
    }

    /// <summary>
    /// Static, so the counter is shared by every service instance. It restarts at -1 per process,
    /// which makes the first number 0.
    /// </summary>
    private static long s_lastSequenceNumber = -1;

    public long GenerateSequenceNumber()
    {
        return ++s_lastSequenceNumber;  // whatever we use here, it must be unique
    }
}

}
