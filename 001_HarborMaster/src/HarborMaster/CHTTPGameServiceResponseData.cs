/*
 * Parses a game-service reply in two layers. The outer JSON must have "msg" and "sum" fields. The
 * msg string is URL-unescaped and parsed again, and that inner JSON must have "seq" and "data"
 * fields. A missing field throws GameServiceException, and OnRequestDone reports any exception
 * from here as ERR_PARSING_RESPONSE.
 */
using System;

using SimpleJSON;
using UnityEngine;

using Dralavia;

namespace HarborMaster
{

public class CHTTPGameServiceResponseData
{
    public string   checksum;
    public string   sequenceNumberAsString;
    public string   msgAsString;
    public JSONNode data;

    // ========================================

    public CHTTPGameServiceResponseData()
    {
    }

    // ========================================

    public void Parse(String _response)
    {
        // Syntax check
        JSONNode    node = JSONNode.Parse(_response);

        // msg ================
        JSONNode    msg = node["msg"];

        if (msg == null)
            throw new GameServiceException("Response json is missing 'msg' field");

        // sum ================
        JSONNode    sum = node["sum"];

        if (sum == null)
            throw new GameServiceException("Response json is missing 'sum' field.");

        checksum = sum.Value;
        // msgAsString keeps the escaped form, because the checksum in OnRequestDone is computed
        // over it.
        msgAsString = msg.Value;

        // Only the unescaped copy is parsed; the stored msgAsString stays unchanged.
        String      msgStr  = WWW.UnEscapeURL(msgAsString);

        // Syntax check
        JSONNode      msgData = JSONNode.Parse(msgStr);

        CDralaviaDebug.Log("Response msg received.");

        JSONNode    seq = msgData["seq"];

        if (seq == null)
            throw new GameServiceException("Response msg json is missing 'seq' field.");

        sequenceNumberAsString = seq.Value;

        // data ================
        JSONNode    d = msgData["data"];

        if (d == null)
            throw new GameServiceException("Response msg json is missing 'data' field.");

        data = d;
    }

}

}
