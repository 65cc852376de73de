using System;

using Dralavia.Http;
using HarborMaster;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Client of the payment back end, which checks a store receipt and credits the purchase to the
/// player. PaymentRequest posts to CRGlobals.MOBILE_PAYMENT_URL the form fields
/// msg = JSON {game, lang, server, user, package, receipt} and sum = MD5(msg +
/// CMiscUtils.Calculate("PaymentCommunication")); the back end answers JSON {"status": "ok"} or
/// {"status": "refused", "message": "..."}. Anything else, or a failed request, is reported as
/// ERROR (the caller sends the purchase again). With useLocalDummyBackend (a service location
/// override) no request is sent and the purchase is refused.
/// </summary>
public class PaymentCommunication
{
	private const string NAME = "PaymentCommunication";

	public enum EResponseType
	{
		OK,
		REFUSED,
		ERROR,
	}

	private static PaymentCommunication s_Instance;

	private string m_GameId = string.Empty;
	private string m_Language = string.Empty;
	private string m_ServerId = string.Empty;
	private string m_UserId = string.Empty;

	/// <summary>
	/// Called with the answer to each PaymentRequest.
	/// </summary>
	public CDralaviaGenericDelegate<Action<EResponseType, string>> delegatePaymentResponse;

	public bool useLocalDummyBackend;

	public static PaymentCommunication Instance
	{
		get { return s_Instance; }
	}

	public static void Init()
	{
		if (s_Instance == null)
		{
			s_Instance = new PaymentCommunication();
		}
	}

	/// <summary>
	/// The player and game the following requests are made for.
	/// </summary>
	public void SetUserData(string _GameId, string _Language, string _ServerId, string _UserId)
	{
		m_GameId = _GameId;
		m_Language = _Language;
		m_ServerId = _ServerId;
		m_UserId = _UserId;
	}

	public void PaymentRequest(string _PackageId, string _Receipt)
	{
		if (useLocalDummyBackend)
		{
			CTweenUtils.CallDelayed(() => Respond(EResponseType.REFUSED, "local dummy payment backend"));
			return;
		}

		JSONNode msg = new JSONClass();
		msg["game"] = m_GameId;
		msg["lang"] = m_Language;
		msg["server"] = m_ServerId;
		msg["user"] = m_UserId;
		msg["package"] = _PackageId;
		msg["receipt"] = _Receipt;
		string msgJson = msg.ToString();

		WWWForm form = new WWWForm();
		form.AddField("msg", msgJson);
		form.AddField("sum", CMiscUtils.MD5(msgJson + CMiscUtils.Calculate(NAME)));

		CHttpRequest2 request = new CHttpRequest2(CRGlobals.MOBILE_PAYMENT_URL, OnPaymentResponse);
		request.form = form;
		CHttpRequestManager2.Instance.AddRequest(request);
	}

	private void OnPaymentResponse(CHttpRequest2 _Request)
	{
		if (_Request.HasErrors())
		{
			Respond(EResponseType.ERROR, _Request.GetError());
			return;
		}
		string text = _Request.www.text;
		try
		{
			JSONNode node = JSON.Parse(text);
			string status = node["status"] != null ? node["status"].Value : string.Empty;
			string message = node["message"] != null ? node["message"].Value : string.Empty;
			if (status == "ok")
			{
				Respond(EResponseType.OK, message);
			}
			else if (status == "refused")
			{
				Respond(EResponseType.REFUSED, message);
			}
			else
			{
				Respond(EResponseType.ERROR, text);
			}
		}
		catch (Exception e)
		{
			Respond(EResponseType.ERROR, "unreadable answer: " + text + " (" + e.Message + ")");
		}
	}

	private void Respond(EResponseType _Response, string _Message)
	{
		if (delegatePaymentResponse != null && delegatePaymentResponse.Valid)
		{
			delegatePaymentResponse.Invoke(_Response, _Message);
		}
	}
}
