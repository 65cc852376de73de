/*
 * Sends backend requests and turns their HTTP replies into typed responses. Each public Request
 * method builds its URL with BuildInterfaceUrl, queues a CHttpRequest2 on CHttpRequestManager2
 * with a private callback, and returns at once. That callback later checks GetErrorIfAny, parses
 * the JSON body only when there is no error, logs the result and fires the matching delegate.
 * User-info and link requests attach a form built by CreatePostDataFromParams. News works
 * differently: the caller's Action travels in the request's user data and is called directly with
 * the parsed JSON.
 */
using System;
using Dralavia.Http;
using SimpleJSON;
using UnityEngine;

namespace HarborMaster
{
	public class CBackendServicesManagerImpl : CBackendServicesManager
	{
		/// <summary>
		/// Used only as input to CMiscUtils.Calculate in CreatePostDataFromParams, so changing this
		/// string changes every signature sent with user-info and link requests.
		/// </summary>
		public const string NAME = "CAlvarioInteractionManagerImpl";

		// Methods
		public CBackendServicesManagerImpl() : base()
		{
		}

		public override void ReInit()
		{
			base.ReInit();
		}

		public override void RequestServiceLocation()
		{
			String url = this.BuildInterfaceUrl("get_service.php");
			CHttpRequest2 request = new CHttpRequest2(url, this.OnRequestServiceLocationResponse);
			CHttpRequestManager2.Instance.AddRequest(request);
		}

		private void OnRequestServiceLocationResponse(CHttpRequest2 _Request)
		{

			CAsyncResponse response = null;

			// Every callback here checks for an error first, so the body is parsed only when
			// GetErrorIfAny returns null, and a CErrorResponse is passed on to listeners as it is.
			CErrorResponse error = GetErrorIfAny(_Request);
			if (error != null)
			{
				response = error;
			}
			else
			{
				CDralaviaDebug.Log("RequestServiceLocation response: " + _Request.m_WWW.text);
				
				JSONNode node = JSON.Parse(_Request.m_WWW.text);
				String responseUrl = node.GetProp("url").Value;

				// The "ovr" key is optional: when it is absent the response carries false, and
				// only a present key is read as a bool.
				Boolean overrideService = false;
				if(node["ovr"] != null) overrideService = node["ovr"].AsBool;

				response = new CRequestServiceLocationResponse(overrideService, responseUrl);
			}

			CDralaviaDebug.Log("RequestServiceLocation response: " + response);

			// Fired for both outcomes, so listeners receive either a CErrorResponse or a
			// CRequestServiceLocationResponse and must tell them apart by type.
			this.delegateServiceLocationResponse.fire(response);
		}

		public override void RequestUserInfo(CRequestUserInfoParams _params)
		{
			CDralaviaDebug.Log("RequestUserInfo with params: " + _params.Serialize());
			String url = this.BuildInterfaceUrl("user_info.php") + "&cmd=getdata";
			CHttpRequest2 request = new CHttpRequest2(url, this.OnRequestUserInfoResponse);
			request.form = this.CreatePostDataFromParams(_params);
			CHttpRequestManager2.Instance.AddRequest(request);
		}

		private void OnRequestUserInfoResponse(CHttpRequest2 _Request)
		{
			CDralaviaDebug.Log("RequestUserInfo raw response: " + _Request.m_WWW.text);

			CAsyncResponse response = null;

			CErrorResponse error = GetErrorIfAny(_Request);
			if (error != null)
			{
				response = error;
			}
			else
			{
				JSONNode node = JSON.Parse(_Request.m_WWW.text);
				CSerializedUserInfo userInfo = new CSerializedUserInfo(node);
				response = new CRequestUserInfoResponse(userInfo);
			}

			CDralaviaDebug.Log("RequestUserInfo response: " + response);

			this.delegateUserInfoResponse.fire(response);
		}

		public override void RequestMobileDeleteAccount()
		{
			String url = this.BuildInterfaceUrl("user_info.php") + "&cmd=delete";
			// Unlike user info and link, deletion sends no form and uses the AddRequest overload
			// that takes the URL and callback directly.
			CHttpRequestManager2.Instance.AddRequest(url, this.OnMobileDeleteAccountResponse);
		}

		private void OnMobileDeleteAccountResponse(CHttpRequest2 _Request)
		{
			CAsyncResponse response = null;

			CErrorResponse error = GetErrorIfAny(_Request);
			if (error != null)
			{
				response = error;
			}
			else
			{
				response = new COkResponse();
			}

			CDralaviaDebug.Log("delete account response: " + response);

			this.delegateMobileDeleteAccountResponse.fire(response);
		}

		public override void RequestMobileLinkAccount(CRequestUserInfoParams _params)
		{
			String url = this.BuildInterfaceUrl("user_info.php") + "&cmd=link";
			CHttpRequest2 request = new CHttpRequest2(url, this.OnRequestMobileLinkAccountResponse);
			request.form = this.CreatePostDataFromParams(_params);
			CHttpRequestManager2.Instance.AddRequest(request);
		}

		private void OnRequestMobileLinkAccountResponse(CHttpRequest2 _Request)
		{
			CAsyncResponse response = null;

			CErrorResponse error = GetErrorIfAny(_Request);
			if (error != null)
			{
				response = error;
			}
			else
			{
				response = new COkResponse();
			}

			CDralaviaDebug.Log("link account response: " + response);

			this.delegateMobileLinkAccountResponse.fire(response);
		}

		public override void RequestPremiumPackageList()
		{
			String url = this.BuildInterfaceUrl("premium_packages.php") + "&cmd=get";
			CHttpRequest2 request = new CHttpRequest2(url, this.OnRequestPremiumPackageListResponse);
			CHttpRequestManager2.Instance.AddRequest(request);
		}

		private void OnRequestPremiumPackageListResponse(CHttpRequest2 _Request)
		{
			CAsyncResponse response = null;
			CErrorResponse error = GetErrorIfAny(_Request);
			if (error != null)
			{
				response = error;
			}
			else
			{
				var node = JSON.Parse(_Request.m_WWW.text);
				response = new CRequestPremiumPackageListResponse(node);
			}

			CDralaviaDebug.Log("request premium package list response: " + response);

			this.delegatePremiumPackageListResponse.fire(response);
		}

		/// <summary>
		/// Returns a form with two fields: p holds the serialized params and s holds the MD5 of
		/// that same string followed by CMiscUtils.Calculate(NAME). Both fields come from the
		/// single ToString result below, so the signature covers exactly the text sent in p.
		/// </summary>
		private WWWForm CreatePostDataFromParams(CRequestUserInfoParams _params)
		{
			JSONNode jsonParams = _params.Serialize();
			String sJsonParams = jsonParams.ToString();
			String sSignature = CMiscUtils.MD5(sJsonParams + CMiscUtils.Calculate(CBackendServicesManagerImpl.NAME));
			WWWForm form = new WWWForm();
			form.AddField("p", sJsonParams);
			form.AddField("s", sSignature);
			return form;
		}

		// Methods
		public override void RequestNews(Action<SimpleJSON.JSONNode> _OnNews)
		{
			String url = this.BuildInterfaceUrl("get_news.php") + "&cmd=get";
			CDralaviaDebug.Log("NewsRequestUrl: " + url);
			// The caller's callback is stored as the request's user data and read back in
			// OnRequestNewsResponse instead of going through a delegate.
			CHttpRequest2 request = new CHttpRequest2(url, this.OnRequestNewsResponse, _OnNews);
			CHttpRequestManager2.Instance.AddRequest(request);
		}

		private void OnRequestNewsResponse(CHttpRequest2 _Request)
		{

			// Handle Error
			CErrorResponse error = GetErrorIfAny(_Request);
			// Stays null on error, so the news callback is still called, but with null rather than
			// parsed JSON.
			JSONNode responseJson = null;

			if (error != null)
			{
				CDralaviaDebug.Log("RequestNews response error: " + error);
			}
			else
			{
				responseJson = JSON.Parse(_Request.m_WWW.text);
				CDralaviaDebug.Log("RequestNews response: " + _Request.m_WWW.text);
			}

			// If the user data is not an Action<JSONNode>, for example because RequestNews was
			// given null, no callback runs at all.
			if (_Request.m_UserData is System.Action<SimpleJSON.JSONNode>)
			{
				(_Request.m_UserData as System.Action<SimpleJSON.JSONNode>)(responseJson);
			}
		}

	}
}
