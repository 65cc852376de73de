/*
 * Runs game-service calls over HTTP, one outstanding call per instance. Every public call goes
 * through PostRequest, which aborts the previous HTTP request of this object. It then wraps the
 * payload in a message with type, sequence number, build, platform, timestamp and session id,
 * signs it with an MD5 checksum and posts it as a form. OnRequestDone checks the reply in a fixed
 * order: transport error, empty body, parse, checksum, then sequence match. It then dispatches an
 * error, an ok or error code for scalar data, or a typed response chosen by the stored request
 * type. The stored type and sequence number, written in PostRequest and read in OnRequestDone, tie
 * each reply to the latest call.
 */
using System;
using System.Timers;

using Dralavia.Http;

using UnityEngine;
using SimpleJSON;

using Dralavia;

namespace HarborMaster
{
public class CHTTPGameServiceRequest : CAsyncRequest, IGameServiceRequest
{
    #region Constants
    /// <summary>
    /// NAME feeds the checksum of both outgoing and incoming messages, so changing it makes every
    /// response fail with ERR_RESPONSE_CHECKSUM unless the other side computes the same value.
    /// </summary>
    public const string NAME = "CHTTPGameServiceRequest";

    /// <summary>
    /// These codes are sent as "t", and OnRequestDone switches on them to pick the response type.
    /// </summary>
    public const string TYPE_SIGN_IN = "si";
    public const string TYPE_UPDATE_GAME_DATA = "upd";
    public const string TYPE_KEEP_ALIVE = "kpa";
    public const string TYPE_REQUEST_FOREIGN_HARBOR = "rfh";
    #endregion

    #region Member variables
    CHTTPGameService        m_service;
    String                  m_curRequestType;
    /// <summary>
    /// Kept as a string because it is compared with the sequence string parsed from the response.
    /// </summary>
    String                  m_curRequestSequenceNumber;
	
	/// <summary>
	/// -1 means that nothing has been posted yet, so ReleaseResources has nothing to abort.
	/// </summary>
	long 					m_requestUID = -1;

    #endregion

    public CHTTPGameServiceRequest(CHTTPGameService _service)
    {
        m_service = _service;
    }

    // ============================================================
    #region IGameServiceRequest implementation
    public void SignIn()
    {
        PostRequest(TYPE_SIGN_IN, null);
    }

    public void UpdateGameData(JSONNode _data)
    {
        CHttpRequest2 request = PostRequest(TYPE_UPDATE_GAME_DATA, _data);
        // Only game-data updates are given retries: 8 in total, with the warning callback set to
        // fire once 5 are left, which leads to the service's wait popup.
        request.RetryCount = 8;
        request.WarnWhenNumRetriesLeft = 5;
        request.CallbackRetryWarn = OnRequestRetryWarn;
    }

    public void KeepAlive()
    {
        PostRequest(TYPE_KEEP_ALIVE, null);
    }

    public void RequestForeignHarbor(JSONNode _data)
    {
        PostRequest(TYPE_REQUEST_FOREIGN_HARBOR, _data);
    }
    #endregion
    // ============================================================

    #region class internal
    private CHttpRequest2 PostRequest(String _type, JSONNode _data)
    {
        // A null payload becomes an empty JSON object, so the message always carries a "d" field.
        if (_data == null)
            _data = new JSONClass();

        // Aborts this object's previous request so that only the newest call is in flight and its
        // type and sequence number are the ones stored.
        ReleaseResources();

        m_curRequestType            = _type;
        // The counter is shared through the service and pre-incremented, so the first request of a
        // session gets sequence 0, the next gets 1, and so on.
        m_curRequestSequenceNumber  = m_service.GenerateSequenceNumber().ToString();

        JSONNode    msg             = new JSONClass();

        msg["t"]            = _type;
        msg["d"]            = _data;
        msg["seq"]          = m_curRequestSequenceNumber;
		msg["v"]            = CRGlobals.BUILD_ID;
        msg["p"].AsInt      = CRGlobals.GetPlatformId();
        msg["ts"].AsInt     = SDateTime.Now().Seconds;
        msg["sid"]          = CBackendServicesManager.Instance.sessionId;

        String              msgJson     = msg.ToString();

        CDralaviaDebug.Log("CHTTPGameServiceRequest: PostRequest type=" + _type + " seq=" + m_curRequestSequenceNumber);

        // The MD5 runs over the exact JSON text plus a value derived from NAME; OnRequestDone
        // checks the reply with the same computation.
        String              checksum    = CMiscUtils.MD5(msgJson + CMiscUtils.Calculate(NAME));
        
        WWWForm             form        = new WWWForm();

        form.AddField("msg", msgJson);
        form.AddField("sum", checksum);

        CHttpRequest2       request     = new CHttpRequest2(m_service.GetServiceUri(), OnRequestDone);

        request.form = form;

        // The UID is stored so that a later PostRequest or a release can abort this request.
        m_requestUID        = CHttpRequestManager2.Instance.AddRequest(request);

        return request;
    }

    public void OnRequestRetryWarn(CHttpRequest2 _request)
    {
        m_service.AddRequestRetryWarning(_request);
    }

    public void OnRequestDone(CHttpRequest2 _request)
    {
        // Runs before any check, so a retry-warning popup raised by this request is cleared even
        // when the reply is an error.
        m_service.RemoveRequestRetryWarning(_request);

        CErrorResponse errResponse;
        if (_request.HasErrors())
        {
            CDralaviaDebug.LogError("CHTTPGameServiceRequest: Received error: " + _request.GetError());
            errResponse = new CErrorResponse(CErrorResponse.ERR_CONNECTION, _request.GetError());
            DispatchResponse(errResponse);
            return;
        }
        CDralaviaDebug.Log("CHTTPGameServiceRequest: Received response for " + m_curRequestType);
        
        // An empty body is reported as a parsing error rather than a connection error.
        if (String.IsNullOrEmpty(_request.www.text))
        {
            errResponse = new CErrorResponse(CErrorResponse.ERR_PARSING_RESPONSE, "Response is empty");
            DispatchResponse(errResponse);
            return;
        }

        CHTTPGameServiceResponseData responseData = new CHTTPGameServiceResponseData();

        try
        {
            responseData.Parse(_request.www.text);
        }
        catch(Exception e)
        {
            errResponse = new CErrorResponse(CErrorResponse.ERR_PARSING_RESPONSE, e.ToString());
            DispatchResponse(errResponse);
            return;
        }

        // The checksum is recomputed over the msg string exactly as received, before unescaping,
        // and must equal the "sum" field.
        String    checksum    = CMiscUtils.MD5(responseData.msgAsString + CMiscUtils.Calculate(NAME));

        if (checksum != responseData.checksum)
        {
            errResponse = new CErrorResponse(CErrorResponse.ERR_RESPONSE_CHECKSUM, responseData.checksum + " != " + checksum);
            DispatchResponse(errResponse);
            return;
        }

        // A mismatch means the reply belongs to a different request than the one last posted from
        // this object.
        if (responseData.sequenceNumberAsString != m_curRequestSequenceNumber)
        {
            errResponse = new CErrorResponse(CErrorResponse.ERR_RESPONSE_SEQUENCE, responseData.sequenceNumberAsString + " != " + m_curRequestSequenceNumber);
            DispatchResponse(errResponse);
            return;
        }

        JSONNode    data = responseData.data;

        // Some requests only reply with an integer value
        if (data is JSONData)
        {
            int errCode = -1;
            try
            {
                errCode = data.AsInt;
            }
            catch (JSONException e)
            {
                errResponse = new CErrorResponse(CErrorResponse.ERR_PARSING_RESPONSE, e.ToString());
                DispatchResponse(errResponse);
                return;
            }

            if (errCode == 0)
            {
                COkResponse okResp = new COkResponse();
                DispatchResponse(okResp);
            }
            else
            {
                CErrorResponse retResp = new CErrorResponse(errCode);
                DispatchResponse(retResp);
            }

            return;

        }

        // Object data is handled by request type. "upd" has no case, so object data for an update
        // falls to ERR_UNEXPECTED_RESPONSE.
        switch(m_curRequestType)
        {
        case TYPE_SIGN_IN:
            // A session id returned by sign-in replaces the current one and goes into the "sid"
            // field of later messages.
            if (data["sid"] != null)
                CBackendServicesManager.Instance.ChangeSessionId(data["sid"].Value);

            CSignInResponse signRes = new CSignInResponse(data);
            signRes.data.serverTime = SyncTimeValueFromServer(_request, signRes.data.serverTime);
            DispatchResponse(signRes);
            break;

        case TYPE_REQUEST_FOREIGN_HARBOR:
            DispatchResponse(new CForeignHarborResponse(data));
            break;

        case TYPE_KEEP_ALIVE:
            CKeepAliveResponse tmpResponse = new CKeepAliveResponse(data);
            tmpResponse.data.serverTime = SyncTimeValueFromServer(_request, tmpResponse.data.serverTime);

            DispatchResponse(tmpResponse);
            break;

        default:
            CErrorResponse res = new CErrorResponse(CErrorResponse.ERR_UNEXPECTED_RESPONSE,
                "As a response to " + m_curRequestType + " the game did not expect data like: " + data.ToString());
            DispatchResponse(res);
            break;
        }
    }

    // Server returns time value which we use to set game's local time.
    // Do appropriate correction for elapsed time from request start to set local time as up-to-date
    private int SyncTimeValueFromServer(CHttpRequest2 _request, int _secondsFromServer)
    {
        // Adds half the round trip, rounded to whole seconds: 1800 ms adds round(0.9) = 1, so 1000
        // becomes 1001. Math.Round rounds halves to even, so 1000 ms adds round(0.5) = 0.
        _secondsFromServer += (int)Math.Round(_request.duration.TotalMilliseconds * 0.5 / 1000.0);
        return _secondsFromServer;
    }

    protected override void ReleaseResources()
    {
        // Only the request UID tracked by this object is aborted.
        if (m_requestUID != -1)
            CHttpRequestManager2.Instance.AbortRequest(m_requestUID);
    }
    #endregion
}

}
