/*
 * Abstract base for the backend connection manager. AddManager registers either
 * CBackendServicesManagerImpl or CBackendServicesManagerDummy under one name, depending on
 * CRGlobals.BACKEND_SERVICES_ENABLED, and constructing either one sets the static Instance.
 * Subclasses implement the request methods and report results by firing the matching public
 * delegate. The base keeps the session id and the services base URL, builds request URLs from
 * them, and turns raw HTTP results into error responses.
 */
using UnityEngine;
using Dralavia.Http;
using Dralavia.Logging;
using SimpleJSON;
using Holoville.HOTween.Core;
using HarborMaster;

namespace HarborMaster
{
    //============================================================
    /// <summary>
    /// base class for server connection manager, requires implementation to manage communication
    /// with a specific webserver technology
    /// </summary>
    //============================================================
    public abstract class CBackendServicesManager : CDralaviaManagerBase
    {
		/// <summary>
		/// Set by the constructor and cleared by OnRemoveManager, so it refers to the most recently
		/// constructed manager.
		/// </summary>
		private static CBackendServicesManager s_Instance;

		// delegates
		public CDralaviaGenericDelegate<System.Action<CAsyncResponse>> delegateServiceLocationResponse = new CDralaviaGenericDelegate<System.Action<CAsyncResponse> >() ;
		/// <summary>
		/// Each response delegate is created with the manager, so subclasses such as
		/// CBackendServicesManagerDummy fire them directly without a null check.
		/// </summary>
		public CDralaviaGenericDelegate<System.Action<CAsyncResponse> > delegateUserInfoResponse = new CDralaviaGenericDelegate<System.Action<CAsyncResponse> >() ;
		public CDralaviaGenericDelegate<System.Action<CAsyncResponse> > delegateMobileDeleteAccountResponse = new CDralaviaGenericDelegate<System.Action<CAsyncResponse> >();
		public CDralaviaGenericDelegate<System.Action<CAsyncResponse> > delegateMobileLinkAccountResponse = new CDralaviaGenericDelegate<System.Action<CAsyncResponse> >();
		public CDralaviaGenericDelegate<System.Action<CAsyncResponse> > delegatePremiumPackageListResponse = new CDralaviaGenericDelegate<System.Action<CAsyncResponse> >() ;

		// member
        private string m_sessionId = "-1";
        /// <summary>
        /// Null until OnAddManager sets it from CRGlobals.GAME_SERVICES_BASEURL;
        /// ChangeServicesBaseUrl can replace it later.
        /// </summary>
        private string m_servicesBaseUrl;

        public static CBackendServicesManager Instance
        {
            get {return s_Instance;}
        }

        /// <summary>
        /// Holds "-1" until ChangeSessionId is called, and that value goes into every URL built
        /// before then.
        /// </summary>
        public string sessionId
        {
            get { return m_sessionId; }
        }

        public string servicesBaseUrl
        {
            get { return m_servicesBaseUrl; }
        }



        //==========================================================
        //==========================================================
        public CBackendServicesManager()
        {
            // Assigned in the constructor, so a subclass becomes Instance as soon as it is
            // constructed, before it is added as a manager.
            s_Instance = this;
        }

		//==========================================================
		//==========================================================
		public static void AddManager()
		{
			// Both branches register under the same name, so the rest of the game sees a single
			// BackendServicesManager.
			if( CRGlobals.BACKEND_SERVICES_ENABLED )
			{
				CDralaviaMasterManager.Instance.AddManager<CBackendServicesManagerImpl>( "BackendServicesManager" );
			}
			else
			{
				CDralaviaMasterManager.Instance.AddManager<CBackendServicesManagerDummy>( "BackendServicesManager" );
			}
		}

		//==========================================================
		//==========================================================
		protected override void OnAddManager()
		{
			base.OnAddManager();
			// Setting the URL here also points the HTTP log manager at it, if that manager exists
			// at this point.
			ChangeServicesBaseUrl( CRGlobals.GAME_SERVICES_BASEURL );
		}

		//==========================================================
		//==========================================================
		protected override void OnRemoveManager()
		{
            base.OnRemoveManager();
            s_Instance = null;
        }

        //==========================================================
        //==========================================================
        public virtual void ReInit()
        {
        }
        
        //==========================================================
        //==========================================================
        public abstract void RequestServiceLocation();

        //==========================================================
        //==========================================================
        public abstract void RequestUserInfo( CRequestUserInfoParams _params );

		//==========================================================
		//==========================================================
		public abstract void RequestMobileLinkAccount( CRequestUserInfoParams _params );

		//==========================================================
		//==========================================================
		public abstract void RequestMobileDeleteAccount();


        //==========================================================
        //==========================================================
        public abstract void RequestPremiumPackageList();

		//==========================================================
		//==========================================================
		public void ChangeSessionId( string _sessionId )
        {
			// Only the fact of a change is logged, not the id.
			CDralaviaDebug.Log( "CBackendServicesManager: New session id set" );
            m_sessionId = _sessionId;
        }

		//==========================================================
		//==========================================================
		public void ChangeServicesBaseUrl( string _url )
        {
			CDralaviaDebug.Log( "CBackendServicesManager: New backend services base url: " + _url);
            m_servicesBaseUrl = _url;

            // If CHTTPLogManager does not exist yet, its logging URL is not set here; only a later
            // ChangeServicesBaseUrl call updates it.
            if (CHTTPLogManager.Instance != null)
                CHTTPLogManager.Instance.loggingServiceURL = m_servicesBaseUrl + "/errorLogService.php";
        }

        //==========================================================
        //==========================================================
        public string BuildInterfaceUrl(string _filename)
        {
            // Example: base B, file "news.php" and session "abc" give
            // B/news.php?sid=abc&cv=1&v=<BUILD_ID>&p=<platform id>&lang=<two-letter code>. When
            // SOLLAFEN_CONNECTION_ENABLED is false, &debugid=1 is appended.
            string _url = this.servicesBaseUrl + "/" + _filename + "?sid=" + this.sessionId;
            _url += "&cv=" + 1;
            _url += "&v=" + CRGlobals.BUILD_ID;
            _url += "&p=" + CRGlobals.GetPlatformId();
            _url += "&lang=" + CLanguageManager.Instance.twoLetterCode;

			if (!CRGlobals.SOLLAFEN_CONNECTION_ENABLED)
			{
				_url += "&debugid=" + 1;
			}
            
            return _url;
        }

        //==========================================================
        //==========================================================
        public static CErrorResponse GetErrorIfAny(CHttpRequest2 _request)
        {
            CErrorResponse _checkResponse = null;
            // Checks run in order: transport error, then an empty or "false" body, then a negative
            // integer body. The first match decides the result.
            if (_request.HasErrors())
            {
                _checkResponse = new CErrorResponse(CErrorResponse.ERR_CONNECTION, _request.GetError());
            }
            else if (string.IsNullOrEmpty(_request.www.text) || _request.www.text == "false")
            {
                _checkResponse = new CErrorResponse(CErrorResponse.ERR_UNEXPECTED_RESPONSE);
            }
            else
            {
                // server error codes
                string _webResponse = _request.www.text;
                int _responseCode = 0;
                // A body that parses as a negative integer becomes an error with that code: "-3"
                // gives CErrorResponse(-3), while "3" or JSON text returns null.
                bool _isNumeric = System.Int32.TryParse(_webResponse, out _responseCode);
                if (_isNumeric && _responseCode < 0)
                {
                    _checkResponse = new CErrorResponse(_responseCode);
                }
            }
            // Null means no error was detected.
            return _checkResponse;
        }

        //==========================================================
        //==========================================================
        public abstract void RequestNews(System.Action<SimpleJSON.JSONNode> _OnNews);
    }
}
