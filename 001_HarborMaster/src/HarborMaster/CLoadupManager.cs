/*
 * Drives the loading screen from app start until the game logic runs, as a chain of steps. Each
 * step is scheduled a few updates later through the timer manager and continued by a response
 * callback that unsubscribes itself. Static XML data loads first. Visual and achievement
 * preloading then run beside the parameter request, which leads on through portal login or service
 * location, user info, friends, news and game service sign-in. Sign-in only sets a waiting flag;
 * the per-frame update starts the game logic once both preload observers report done, and until
 * then maps progress onto the loading bar. The public Perform methods reset loading state, clear
 * the game managers and remove the loading screen's child logic, then resume at a chosen step once
 * the logic manager reports that child stopped.
 */
using UnityEngine;
using System;
using Holoville.HOTween;
using HorseFarm;
using Dralavia.Logging;
using Dralavia.Plugins;
using Dralavia.Plugins.Alvario;
using HorseFarm.Exhibitions;

namespace HarborMaster
{
    /// <summary>
    /// Instance is set in OnAddManager and cleared in OnRemoveManager, so it is null outside that
    /// window; the listener registration follows the same window.
    /// </summary>
    public class CLoadupManager : CDralaviaManagerBase, ILogicManagerListener
    {
        private static CLoadupManager s_Instance;

        /// <summary>
        /// OnUpdateManager reads both observers every frame, so they start as default instances
        /// rather than null. They are replaced by observers over the real async operations when
        /// preloading begins.
        /// </summary>
        CAsyncLoadProgressObserver m_ObserverLoadVisuals = new CAsyncLoadProgressObserver();
        CAsyncLoadProgressObserver m_ObserverLoadAchievements = new CAsyncLoadProgressObserver();

        /// <summary>
        /// Filled lazily by the LoadingScreen property. OnUpdateManager checks this field directly,
        /// so no progress is pushed to the bar until something has accessed LoadingScreen.
        /// </summary>
        CLoadingScreen m_loadingScreen;
        /// <summary>
        /// The loading screen's child logic that RemoveAllLogics asked to stop; its STOP action,
        /// reported to OnLogicAction, is what resumes the chain.
        /// </summary>
        CLogic m_curLoadingScreenChildLogic;
        /// <summary>
        /// The continuation stored by RemoveAllLogics. It is run once by OnAllChildLogicsRemoved
        /// and then cleared, so only one pending continuation exists at a time.
        /// </summary>
        Action m_callbackAllChildLogicsRemoved;

        /// <summary>
        /// Set by a successful game service sign-in together with m_receivedSignInData.
        /// OnUpdateManager holds the game start back until both preload observers are done.
        /// </summary>
        bool m_bWaitingToStartGameLogic = false;
        /// <summary>
        /// Set when the logic manager reports CGameLogic starting; from then on OnUpdateManager
        /// stops driving the loading bar.
        /// </summary>
        bool m_bGameLogicStarted = false;
        CSignInData m_receivedSignInData = null;
        /// <summary>
        /// Fixed share of the bar earned by finished steps: 0.05 at init, +0.05 after the XML data,
        /// +0.025 each for params, user info, friends and news, and +0.05 for sign-in, so 0.25 in
        /// total. The preload observers add their share on top.
        /// </summary>
        float m_fBaseLoadProgress = 0.0f;

        public static CLoadupManager Instance
        {
            get { return s_Instance; }
        }

        public CLoadingScreen LoadingScreen
        {
            get
            {
                // Looked up on first access only; the asserts require the loading screen logic to
                // exist and to have been started before any loading step runs.
                if( m_loadingScreen == null )
                {
                    m_loadingScreen = CLogicManager.Instance.GetLogic<CLoadingScreen>();
                    CDralaviaDebug.Assert( m_loadingScreen != null, "CLoadupManager: CRLoadingScreen required." );
                    CDralaviaDebug.Assert( m_loadingScreen.m_bStarted, "CLoadupManager: CRLoadingScreen must have been started." );
                }

                return m_loadingScreen;
            }
        }

        protected override void OnAddManager()
        {
            base.OnAddManager();
            s_Instance = this;
            // Registering as listener lets OnLogicAction see the STOP of the child logic removed
            // by RemoveAllLogics and the START of CGameLogic.
            CLogicManager.Instance.AddListener(this);
        }

        protected override void OnRemoveManager()
        {
            // Unsubscribes before the base teardown, and the static instance is dropped last.
            CLogicManager.Instance.RemoveListener(this);
            base.OnRemoveManager();
            s_Instance = null;
        }

        /// <summary>
        /// Resets the flags and the sign-in data so that a sign-in left over from an earlier run
        /// cannot start the game logic, and sets the bar, its target and the base progress to the
        /// same starting value of 0.05.
        /// </summary>
        private void InitLoadingState()
        {
            m_bGameLogicStarted = false;
            m_bWaitingToStartGameLogic = false;
            m_receivedSignInData = null;

            LoadingScreen.Progress = 0.05f;
            LoadingScreen.TargetProgress = 0.05f;
            m_fBaseLoadProgress = 0.05f;
            LoadingScreen.ClearProgressDebugText();
            LoadingScreen.Show();
        }

        // Initial start of loading screen on App start.
        // Nothing extra to reset because nothing has been initialized yet.
        public void BeginLoadup()
        {
            CDralaviaDebug.Log( "Begin Loadup" );
            InitLoadingState();

            LoadingScreen.SetProgressDebugText("LoadBasicXmlData");
            // LoadBasicXmlData does all its work synchronously in one call, so it is deferred
            // three updates and runs after the screen has been shown.
            CTimerManager.Instance.AddWaitForUpdates( string.Empty, 3, delegate( CTimerManager.STimer t )
            {
                LoadBasicXmlData();
            } );
        }

        /// <summary>
        /// Runs the quest, description, horse type, building part and shop cache initialisation one
        /// after another, each timed under its own stopwatch label. It then unloads assets,
        /// collects garbage and starts the two parallel chains on the next update.
        /// </summary>
        private void LoadBasicXmlData()
        {
            CDralaviaStopWatch.Start("HFSTOP:CQuestManager.Instance.Init"); CQuestManager.Instance.Init(); CDralaviaStopWatch.Stop("HFSTOP:CQuestManager.Instance.Init");
            CDralaviaStopWatch.Start("HFSTOP:CDescriptionRegistry.Instance.LoadXMLData"); CDescriptionRegistry.Instance.LoadXMLData(); CDralaviaStopWatch.Stop("HFSTOP:CDescriptionRegistry.Instance.LoadXMLData");
            CDralaviaStopWatch.Start("HFSTOP:CCharacterManager.Instance.InitHorseTypeLocaTable"); CCharacterManager.Instance.InitHorseTypeLocaTable(); CDralaviaStopWatch.Stop("HFSTOP:CCharacterManager.Instance.InitHorseTypeLocaTable");
            CDralaviaStopWatch.Start("HFSTOP:CInventoryManager.Instance.ImportBuildingParts"); CInventoryManager.Instance.ImportBuildingParts(); CDralaviaStopWatch.Stop("HFSTOP:CInventoryManager.Instance.ImportBuildingParts");

            CDralaviaStopWatch.Start("HFSTOP:CShopDataCache.GetInstance().Init"); CShopDataCache.GetInstance().Init(); CDralaviaStopWatch.Stop("HFSTOP:CShopDataCache.GetInstance().Init");

            CDralaviaDebug.Log("CLEANUP PRECACHING (UnloadUnusedAssets and GC.Collect) ....");
            // Asset unloading is only started here and not awaited, while the garbage collection
            // runs right away.
            AsyncOperation ro = Resources.UnloadUnusedAssets();
            System.GC.Collect();

            m_fBaseLoadProgress += 0.05f;

            LoadingScreen.SetProgressDebugText("BeginPreloadVisuals/Params");
            // Both chains start in the same callback. Visuals followed by achievements runs beside
            // the params-and-login chain, and the two meet only in OnUpdateManager, which needs
            // both observers done and the sign-in flag set.
            CTimerManager.Instance.AddWaitForUpdates(string.Empty, 1, delegate( CTimerManager.STimer t )
                                                     {
                BeginPreloadVisualsAsync();
				BeginRequestParamsAsync();
			} );
        }

        private void BeginPreloadVisualsAsync()
        {
            // The stopwatch covers only the call that starts the preload, not the time the
            // asynchronous load takes.
            CDralaviaStopWatch.Start("HFSTOP:CEntityFactory.Instance.Preloader.PreloadVisuals");
            AsyncOperation asyncOp = CEntityFactory.Instance.Preloader.PreloadVisuals( OnVisualsPreloadFinished );
            m_ObserverLoadVisuals = new CAsyncLoadProgressObserver( asyncOp );
            CDralaviaStopWatch.Stop("HFSTOP:CEntityFactory.Instance.Preloader.PreloadVisuals");
        }

        private void OnVisualsPreloadFinished()
        {
            CDralaviaDebug.Log( "OnVisualsPreloadFinished" );
            // Marks the observer done through the completion callback, whatever the operation
            // itself reports. Achievements are preloaded only after visuals have finished.
            m_ObserverLoadVisuals.SetDone();
            LoadingScreen.SetProgressDebugTextAdditional("V");
            BeginPreloadAchievements();
        }

        private void BeginPreloadAchievements()
        {
            CDralaviaStopWatch.Start("HFSTOP:CAchievementManager.Instance.Init");
            AsyncOperation asyncOp = CAchievementManager.Instance.Init( OnAchievementManagerInitComplete );
            m_ObserverLoadAchievements = new CAsyncLoadProgressObserver( asyncOp );
            CDralaviaStopWatch.Stop("HFSTOP:CAchievementManager.Instance.Init");
        }

        private void OnAchievementManagerInitComplete()
        {
            CDralaviaDebug.Log( "OnAchievementManagerInitComplete" );
            m_ObserverLoadAchievements.SetDone();
            LoadingScreen.SetProgressDebugTextAdditional("A");
        }

        void BeginRequestParamsAsync()
        {
            CDralaviaDebug.Log( "BeginRequestParamsAsync" );
            // Every request in the chain subscribes its handler before sending, so a response
            // delivered at once is not missed. Each handler removes itself first, so a repeated
            // run does not stack handlers.
            CExternalInterfaceManager.Instance.delegateOnReceivedParams += new Action<CAsyncResponse> ( OnReceivedParams );
            CExternalInterfaceManager.Instance.RequestParamsAsync();
        }

        /// <summary>
        /// Applies the session id, language, server id and services base URL, each only when that
        /// parameter is present. A response of any other type throws and ends the chain. It then
        /// reinitialises the backend services and chooses the login path.
        /// </summary>
        private void OnReceivedParams( CAsyncResponse _response )
        {
            CExternalInterfaceManager.Instance.delegateOnReceivedParams -= OnReceivedParams;
            m_fBaseLoadProgress += 0.025f;

            if( _response is CRequestParamsResponse )
            {
                CDralaviaDebug.Log( "CLoadupManager: Game parameters received: " + _response.ToString() );

                SimpleJSON.JSONNode sessionIdNode = CExternalInterfaceManager.Instance.GetParameter( "session_id" );
                if( sessionIdNode != null )
                {
                    CBackendServicesManager.Instance.ChangeSessionId( sessionIdNode.Value );
                }

                // Language
                SimpleJSON.JSONNode paramLanguage = CExternalInterfaceManager.Instance.GetParameter( "language" );
                if( paramLanguage != null )
                {
                    CLanguageManager.Instance.SetGameLanguageByTwoLetterCode( paramLanguage.Value );
                }

                // Server
                SimpleJSON.JSONNode paramServer = CExternalInterfaceManager.Instance.GetParameter( "server" );
                if( paramServer != null )
                {
                    // The server id set here is later passed to the payment communication in
                    // StartGameLogic.
                    CRGlobals.SERVER_ID = paramServer.Value;
                }

                // Services baseurl ( may be overridden by request of service location )
                SimpleJSON.JSONNode paramServicesBaseUrl = CExternalInterfaceManager.Instance.GetParameter( "services_baseurl" );
                if( paramServicesBaseUrl != null )
                {
                    CBackendServicesManager.Instance.ChangeServicesBaseUrl( paramServicesBaseUrl.Value );
                }
            }
            else
            {
                throw new GameConfigException( "CLoadupManager: Error receiving params: " + _response.ToString() );
            }

            // Runs after any session id or base URL change above, so the backend services are
            // reinitialised with the received values.
            CBackendServicesManager.Instance.ReInit();

            // Three cases: stored SUCCESS with username and password goes to portal login; other
            // stored login data goes straight to service location with the device id; no login
            // data creates a device id, marks the login as anonymous and logs out of any old
            // session first.
            if( CLoginDataManager.Instance.HasAnyLoginData() )
            {
                if( CLoginDataManager.Instance.lastLogin == CLoginDataManager.ELastLogin.SUCCESS
                    &&
                    CLoginDataManager.Instance.HasUsernameAndPassword() )
                {
                    // Portal-login already succeeded before. Reuse login data.
                    BeginPortalLoginInternal();
                }
                else
                {
                    // Either anonymous login has been performed before,
                    // or the user has chosen to login without a portal account.
                    // Attempt to reuse the device id for login.
                    BeginRequestServiceLocationInternal();
                }
            }
            else
            {
                CLoginDataManager.Instance.GetOrCreateDeviceId();
                CLoginDataManager.Instance.lastLogin = CLoginDataManager.ELastLogin.ANON;

                // Make sure session has been cleared first.
                CSollafenManager.Instance.Logout();

                BeginRequestServiceLocationInternal();
            }
        }

        /// <summary>
        /// Each Perform method follows the same order: reset the loading state, clear all game
        /// state, then remove the loading screen's child logic. The named step resumes only from
        /// the removal callback, after the old logic has stopped.
        /// </summary>
        public void PerformRequestServiceLocation()
        {
            InitLoadingState();
            ClearAllGameState( );

            RemoveAllLogics( OnPerformRequestServiceLocationAllLogicsRemoved );
        }

        private void OnPerformRequestServiceLocationAllLogicsRemoved()
        {
            BeginRequestServiceLocationInternal();
        }

        public void PerformRequestUserInfo()
        {
            InitLoadingState();
            ClearAllGameState( );

            RemoveAllLogics( OnPerformRequestUserInfoAllLogicsRemoved );
        }

        private void OnPerformRequestUserInfoAllLogicsRemoved()
        {
            BeginRequestUserInfoInternal();
        }

        public void PerformPortalLogin()
        {
            InitLoadingState();
            ClearAllGameState();

            RemoveAllLogics( OnPerformPortalLoginAllLogicsRemoved );
        }

        private void OnPerformPortalLoginAllLogicsRemoved()
        {
            BeginPortalLoginInternal();
        }

        // Used by LogoutButton
        public void PerformSwitchToTitleScreen()
        {
            InitLoadingState();
            ClearAllGameState();

            RemoveAllLogics( OnPerformSwitchToTitleScreenAllLogicsRemoved );
        }

        private void OnPerformSwitchToTitleScreenAllLogicsRemoved()
        {
            StartTitleScreen();
        }

        private void BeginRequestServiceLocationInternal()
        {
            CDralaviaDebug.Log( "BeginRequestServiceLocationInternal" );
            LoadingScreen.SetProgressDebugText("BeginRequestServiceLocationInternal");
            CTimerManager.Instance.AddWaitForUpdates( string.Empty, 1, delegate( CTimerManager.STimer t )
            {
                // The handler is registered inside the deferred callback, right before the
                // request, so it is attached only when the request is actually sent.
                CBackendServicesManager.Instance.delegateServiceLocationResponse += new Action<CAsyncResponse> ( OnRequestServiceLocationResponse );
                CBackendServicesManager.Instance.RequestServiceLocation();
            } );
        }

        /// <summary>
        /// On success, the overridden flag switches payments to the local dummy backend, and the
        /// returned URL replaces any services base URL taken from the params. Any other response
        /// goes to the fatal error handler and the chain stops there.
        /// </summary>
        private void OnRequestServiceLocationResponse( CAsyncResponse _response )
        {
            CBackendServicesManager.Instance.delegateServiceLocationResponse -= OnRequestServiceLocationResponse;

            if( _response is CRequestServiceLocationResponse )
            {
                string url = ((CRequestServiceLocationResponse) _response).url;
                bool isOverridden = ((CRequestServiceLocationResponse) _response).bIsOverridden;
                CDralaviaDebug.Log( "Service location received: " + url + " isOverridden: " + isOverridden );

                PaymentCommunication.Instance.useLocalDummyBackend = isOverridden;
                CBackendServicesManager.Instance.ChangeServicesBaseUrl( url );

                BeginRequestUserInfoInternal();
            }
            else
            {
                CDralaviaDebug.LogError( "RequestServiceLocationResponse error: " + _response );
                CGameServiceHelper.HandleErrorResponse( EGameServiceErrorLevel.FATAL, _response );
            }
        }

        public void BeginLoginProcess()
        {
            InitLoadingState();
            ClearAllGameState();

            RemoveAllLogics( OnBeginLoginProcessAllLogicsRemoved );
        }

        private void OnBeginLoginProcessAllLogicsRemoved()
        {
            BeginLoginProcessInternal();
        }

        /// <summary>
        /// Chooses the route from stored login data. SUCCESS with credentials goes to portal login,
        /// and ANON with a device id goes to service location. Anything else, including FAILED,
        /// opens the title screen; after a failed portal login, for example, the next call lands on
        /// the title screen.
        /// </summary>
        private void BeginLoginProcessInternal()
        {
            CDralaviaDebug.Log( "BeginLoginProcessInternal" );
            CDralaviaDebug.Log(CLoginDataManager.Instance.lastLogin + " " + CLoginDataManager.Instance.HasUsernameAndPassword() );
            
            if( CLoginDataManager.Instance.lastLogin == CLoginDataManager.ELastLogin.SUCCESS
                &&
                CLoginDataManager.Instance.HasUsernameAndPassword() )
            {
                BeginPortalLoginInternal();
            }
            else if( CLoginDataManager.Instance.lastLogin == CLoginDataManager.ELastLogin.ANON
                     &&
                     CLoginDataManager.Instance.HasDeviceId() )
            {
                BeginRequestServiceLocationInternal();
            }
            else
            {
                // SHOULD NEVER HAPPEN
                // Should be done before calling BeginLoginProcess.
                StartTitleScreen();
            }
        }

        private void BeginPortalLoginInternal()
        {
            CDralaviaDebug.Log( "BeginPortalLoginInternal" );
            CDralaviaDebug.Assert( CLoginDataManager.Instance.HasUsernameAndPassword(), "Portal login data must have been provided before." );
            LoadingScreen.SetProgressDebugText("BeginPortalLoginInternal");
            
            // Username and password are read when the timer fires, not when the step is scheduled.
            CTimerManager.Instance.AddWaitForUpdates( string.Empty, 1, delegate( CTimerManager.STimer t )
                                                                                                 {
                                                      string username = CLoginDataManager.Instance.portalUsername;
                                                      string password = CLoginDataManager.Instance.portalPassword;
                                                      CSollafenManager.Instance.delegateLoginResponse += new Action<CAsyncResponse> ( OnPortalLoginResponse );
                                                      CSollafenManager.Instance.Login( username, password );
			} );
        }

        /// <summary>
        /// A successful portal login is stored as SUCCESS before service location is requested, so
        /// the portal login always finishes before that request.
        /// </summary>
        private void OnPortalLoginResponse( CAsyncResponse _response )
        {
            CSollafenManager.Instance.delegateLoginResponse -= OnPortalLoginResponse;

            if( _response is COkResponse )
            {
                CDralaviaDebug.Log( "Portal OAuth Response: success" );
                CLoginDataManager.Instance.lastLogin = CLoginDataManager.ELastLogin.SUCCESS;
                
                BeginRequestServiceLocationInternal();
            }
            else
            {
                CDralaviaDebug.LogWarning( "Portal OAuth login error: " + _response );

                // Store that last login failed and reset the password
                // so login popup will show first before logging in again with stored (wrong) data.
                CLoginDataManager.Instance.lastLogin = CLoginDataManager.ELastLogin.FAILED;
                CLoginDataManager.Instance.ClearAndStorePassword();

                // SollaFenLoginResponse error code many not be properly parsed yet.
                CGameServiceHelper.HandleErrorResponse( EGameServiceErrorLevel.FATAL, _response );
            }
        }

        /// <summary>
        /// The device id is always sent; the OAuth token and secret are added only when the portal
        /// login is active, which selects between anonymous and portal user info.
        /// </summary>
        private void BeginRequestUserInfoInternal()
        {
            CDralaviaDebug.Log( "BeginRequestUserInfoInternal" );
            LoadingScreen.SetProgressDebugText("BeginRequestUserInfoInternal");
            CTimerManager.Instance.AddWaitForUpdates( string.Empty, 1, delegate( CTimerManager.STimer t )
            {
                CRequestUserInfoParams requestUserInfoParams = new CRequestUserInfoParams();
                requestUserInfoParams.deviceId = CLoginDataManager.Instance.deviceId;
                if( CSollafenManager.Instance.IsLoggedIn )
                {
                    requestUserInfoParams.oauthToken = CSollafenManager.Instance.GetAccessToken();
                    requestUserInfoParams.oauthSecret = CSollafenManager.Instance.GetAccessTokenSecret();
                }

                CBackendServicesManager.Instance.delegateUserInfoResponse += new Action<CAsyncResponse> ( OnReceivedUserInfo );
                CBackendServicesManager.Instance.RequestUserInfo( requestUserInfoParams );
			} );
        }

        /// <summary>
        /// On success it stores the user data, starts the avatar fetch with no callback and
        /// switches to the session id from the response, replacing any session id from the params.
        /// It then enables HTTP logging when that manager exists and requests the friends list on
        /// the next update.
        /// </summary>
        private void OnReceivedUserInfo( CAsyncResponse _response )
        {
            CDralaviaDebug.Log( "CLoadupManager: Received user info" );
            CBackendServicesManager.Instance.delegateUserInfoResponse -= OnReceivedUserInfo;

            if( _response is CRequestUserInfoResponse )
            {
                m_fBaseLoadProgress += 0.025f;
                CRequestUserInfoResponse resp = (CRequestUserInfoResponse) _response;

                CUserInfoManager.Instance.DeSerialize( resp.data );
                CUserInfoManager.Instance.GetAvatarImageAsync( null );

                CBackendServicesManager.Instance.ChangeSessionId( resp.data.sessionId );
                
                if( CHTTPLogManager.Instance != null )
                {
                    CHTTPLogManager.Instance.Started = true;
                }

                // The friend manager is reinitialised after the new session id is set and before
                // the handler is attached and the list is requested.
                CFriendManager.Instance.ReInit();
                CFriendManager.Instance.delegateOnFriendsReceived += new Action<CAsyncResponse>( OnReceivedFriendList );
                LoadingScreen.SetProgressDebugText("RequestFriendsList");
                CTimerManager.Instance.AddWaitForUpdates( string.Empty, 1, delegate( CTimerManager.STimer t )
                {
                    CFriendManager.Instance.RequestFriendsList();
                } );
            }
            else
            {
                CGameServiceHelper.HandleErrorResponse( EGameServiceErrorLevel.FATAL, _response, 11400 );
            }
            
        }

        /// <summary>
        /// Only a COkResponse advances to the news request; any other response is passed to the
        /// fatal error handler.
        /// </summary>
        private void OnReceivedFriendList( CAsyncResponse _response )
        {
            CDralaviaDebug.Log( "CLoadupManager: Retrieved friend list" );
            CFriendManager.Instance.delegateOnFriendsReceived -= OnReceivedFriendList;

            if( _response is COkResponse )
            {
                m_fBaseLoadProgress += 0.025f;
                LoadingScreen.SetProgressDebugText("RequestNews");
                CTimerManager.Instance.AddWaitForUpdates( string.Empty, 1, delegate( CTimerManager.STimer t )
                                                          {
                    CNewsManager.Instance.RequestNews( OnReceivedNews );
			} );
            }
            else
            {
                CGameServiceHelper.HandleErrorResponse( EGameServiceErrorLevel.FATAL, _response );
            }
        }

        /// <summary>
        /// The response is not inspected, so any news result, including an error, adds progress and
        /// moves on to game service sign-in.
        /// </summary>
        private void OnReceivedNews( CAsyncResponse _response )
        {
            CDralaviaDebug.Log( "CLoadupManager: Retrieved news list" );
            m_fBaseLoadProgress += 0.025f;
            BeginGameServiceSignInInternal();
        }

        private void BeginGameServiceSignInInternal()
        {
            CDralaviaDebug.Log( "BeginGameServiceSignInInternal" );
            LoadingScreen.SetProgressDebugText("BeginGameServiceSignInInternal");
            CTimerManager.Instance.AddWaitForUpdates( string.Empty, 1, delegate( CTimerManager.STimer t )
            {
                // Now that all of userId and sessionId are available, it should be safe to reInit GameService
                CGameServiceManager.Instance.ReInit();

                CGameServiceManager.Instance.delegateSignInResponse += new Action<CAsyncResponse> ( OnGameServiceSignInResponse );
                CGameServiceManager.Instance.SignIn();
			} );
        }

        /// <summary>
        /// On success it records whether the user has logged in before; a timeLastLogin of -1 means
        /// false, while 0 or more means true. It then hands the sign-in data to OnUpdateManager
        /// instead of starting the game directly.
        /// </summary>
        private void OnGameServiceSignInResponse( CAsyncResponse _response )
        {
            CGameServiceManager.Instance.delegateSignInResponse -= OnGameServiceSignInResponse;

            CDralaviaDebug.Log( "CLoadupManager: GameService signIn response: " + _response.ToString() );

            if( _response is CSignInResponse )
            {
                m_fBaseLoadProgress += 0.05f;

                CSignInResponse resp = (CSignInResponse)_response;
                bool loggedInBefore = resp.data.timeLastLogin > -1;
                CMobileAppTrackingManager.Instance.Track( CUserInfoManager.Instance.userId, loggedInBefore );

                m_bWaitingToStartGameLogic = true;
                m_receivedSignInData = resp.data;
            }
            else
            {
                // Entire loading should be considered failed, strange. Provide exception level param.
                CGameServiceHelper.HandleErrorResponse( EGameServiceErrorLevel.FATAL, _response );
                return;
            }
        }

        protected override void OnUpdateManager( float aTimeElapsed )
        {
            base.OnUpdateManager( aTimeElapsed );

            // Fires once: the flag and data are cleared right after StartGameLogic is called, so
            // later frames do not add a second game logic.
            if( m_bWaitingToStartGameLogic
                &&
                m_ObserverLoadAchievements.IsDone
                &&
                m_ObserverLoadVisuals.IsDone )
            {
                StartGameLogic( m_receivedSignInData );
                m_receivedSignInData = null;
                m_bWaitingToStartGameLogic = false;
            }

            // Example: with a base of 0.25, achievements at 0.5 and visuals at 0.6, the bar shows
            // 0.25 + 0.025 + 0.15 = 0.425. Both shares at 1.0 would give 0.55, which is capped to
            // 0.5. Progress and target are set together, so the bar shows the value at once.
            if( m_loadingScreen != null && !m_bGameLogicStarted )
            {
                float newProg = Mathf.Min( m_fBaseLoadProgress
                                           + m_ObserverLoadAchievements.GetProgress() * 0.05f
                                           + m_ObserverLoadVisuals.GetProgress() * 0.25f
                                           , 0.5f );
                m_loadingScreen.TargetProgress = newProg;
                m_loadingScreen.Progress = newProg;
            }
        }

        /// <summary>
        /// The game logic is added one update later. Before that, GUI input, which RemoveAllLogics
        /// turns off, is enabled again, and the payment communication receives the game id,
        /// language, server id and user id.
        /// </summary>
        private void StartGameLogic( CSignInData _signInData )
        {
            CDralaviaDebug.Log( "StartGameLogic" );
            m_fBaseLoadProgress = 0.2f;
            LoadingScreen.SetProgressDebugText("StartGameLogic");
            CTimerManager.Instance.AddWaitForUpdates( string.Empty, 1, delegate( CTimerManager.STimer t )
                                                      {
                CGuiHandler.Instance.Enabled = true;

                string gameId = CSollafenManager.Instance.GetSollafenConfig().paymentGameId;
                string userId = CUserInfoManager.Instance.userId;

                string languageCode = CLanguageManager.Instance.twoLetterCode;

                PaymentCommunication.Instance.SetUserData( gameId, languageCode, CRGlobals.SERVER_ID, userId );

                CGameLogicParams logicParams = new CGameLogicParams( _signInData );
                CLogicManager.Instance.AddLogic<CGameLogic>( logicParams );
			});
        }

        private void StartTitleScreen()
        {
            CLogicManager.Instance.AddLogic<CTitleScreen>();
        }

        /// <summary>
        /// Turns GUI input off and stores the continuation. If the loading screen has no child
        /// logic, the continuation runs at once, inside this call; otherwise it runs when
        /// OnLogicAction sees that child's STOP. A second call before then replaces the stored
        /// continuation.
        /// </summary>
        private void RemoveAllLogics( Action _Callback )
        {
            CGuiHandler.Instance.Enabled = false;
            m_callbackAllChildLogicsRemoved = _Callback;

            m_curLoadingScreenChildLogic = CMiscUtils.FindChildLogic( LoadingScreen );         
            if( m_curLoadingScreenChildLogic != null )
            {
                // This will trigger ILogicManagerListener and possibly kill other child logics until we're down
                // to only CRLoadingScreen.
                CLogicManager.Instance.RemoveLogic( m_curLoadingScreenChildLogic );
            }
            else
            {
                OnAllChildLogicsRemoved( );
            }
        }

        /// <summary>
        /// Every logic action is logged. The CGameLogic check compares exact types, so a subclass
        /// of CGameLogic would not set the started flag.
        /// </summary>
        public void OnLogicAction( CLogic _Logic, CLogicManager.EAction _Action )
        {
            CDralaviaDebug.Log( "OnLogicAction: " + _Logic.GetType().Name + " : " + _Action );

            // Only the END of the child logic recorded in RemoveAllLogics continues the chain.
            if (_Logic == m_curLoadingScreenChildLogic && _Action == CLogicManager.EAction.STOP)
            {
                // Stopping current child of CRLoadingScreen has been completed.
                m_curLoadingScreenChildLogic = null;
                OnAllChildLogicsRemoved();
            }
            else if( _Logic.GetType() == typeof(CGameLogic) && _Action == CLogicManager.EAction.START )
            {
                m_bGameLogicStarted = true;
            }
        }

        private void OnAllChildLogicsRemoved()
        {
            // Expects RemoveAllLogics to have stored a continuation; the delegate is invoked first
            // and cleared after it returns.
            m_callbackAllChildLogicsRemoved();
            m_callbackAllChildLogicsRemoved = null;
        }

        /// <summary>
        /// Kills all running tweens first, clears every game manager, then locks scrolling, zoom
        /// and selection input and starts unloading unused assets. It runs before RemoveAllLogics
        /// in each Perform method.
        /// </summary>
        private void ClearAllGameState()
        {
            // Kill all remaining HOTweens
            HOTween.Kill( );

            CHomeTownManager.Instance.Clear();
            CPlayerManager.Instance.Clear();
            CQuestManager.Instance.Clear();
            CQuestTriggers.Instance.Clear();
            CCharacterManager.Instance.Clear();
            CEntityManager.Instance.Clear( true ); // has to be before CInventoryManager.Instance.Clear()
            CProductionManager.Instance.Clear();
            CFriendManager.Instance.Clear();
            CLogicQueueManager.Instance.ClearQueue();
            CGameServiceManager.Instance.ClearAndReset();
            CInventoryManager.Instance.Clear();
            CVisitManager.Instance.Clear();
            CGarageManager.Instance.Clear();
            CStreetManager.Instance.Clear();
            CPreferencesManager.Instance.Clear();
            CExhibitionManager.Instance.Clear();
            CExhibitionInventoryManager.Instance.Clear();
            CAchievementManager.Instance.Clear();
            CStatisticsManager.Instance.Clear();
            CTimerManager.Instance.Clear();
            CTutorialManager.Instance.Clear();
            CCharacterWishManager.Instance.Clear();
            CPremiumPackageManager.Instance.Clear();
            COldHorseManager.Instance.Clear();
            CDeliveryManager.Instance.Clear();

            // Camera and selection input stay locked after clearing; nothing in this class unlocks
            // them again.
            CInputManager.Instance.EnableScrolling = false;
            CInputManager.Instance.EnableZoom = false;
            CSelectionManager.Instance.LockInput();

            Resources.UnloadUnusedAssets();
        }
    }
}
