/*
 * Drives the client's traffic with a game service backend: it picks a local or HTTP service, signs
 * in, sends periodic keep-alives, batches queued entity changes into game-data uploads, and runs
 * logout through a chain of states. Other code feeds changes in through SyncData. OnUpdateManager
 * runs each frame: it advances the timers, starts an upload once the sync queues have been quiet
 * for a few updates, and redeems deliveries that arrive with keep-alive responses. Each kind of
 * request has its own slot, and its callback commits or drops the sent batch and raises the public
 * delegates. ReInit must run before any of this does work.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Dralavia;
using SimpleJSON;

namespace HarborMaster
{
    public class CGameServiceManager : CDralaviaManagerBase, ILogicManagerListener
    {
        /// <summary>
        /// Number of updates the sync queues must stay unchanged before a triggered upload runs;
        /// see the counter trace in OnUpdateManager.
        /// </summary>
        private const int MIN_FRAMES_SINCE_LAST_SYNC_QUEUE_CHANGE = 4;

        /// <summary>
        /// Set while the manager is registered and null otherwise; Instance returns it.
        /// </summary>
        private static CGameServiceManager s_Instance;

        private bool m_bInitialized = false;
        private IGameService m_gameService;


        /// <summary>
        /// Starts as DISABLED, so OnUpdateManager does nothing until ReInit moves it to
        /// PRE_SIGN_IN.
        /// </summary>
        private EGameServiceState m_state = EGameServiceState.DISABLED;


        /// <summary>
        /// When false, OnUpdateManager skips all service work, including timers and pending syncs.
        /// </summary>
        public bool updatingEnabled = true;

        /// <summary>
        /// Countdowns in seconds, decremented by OnUpdateManager only in PLAYING and VISITING.
        /// </summary>
        private float m_secondsUntilKeepAlive;
        private float m_secondsUntilSyncGameData;
        /// <summary>
        /// Set by TriggerSyncGameData and cleared when SyncGameData runs; the frame counter may
        /// postpone the upload itself.
        /// </summary>
        private bool m_bSyncGameDataTriggered;

        /// <summary>
        /// There is one slot per request kind, and the Create methods destroy whatever a slot still
        /// holds before filling it, so each kind has at most one live request. A null keep-alive or
        /// update slot means no such request is in flight, and the logout states wait for that.
        /// </summary>
        private IGameServiceRequest m_curMainRequest;
        private IGameServiceRequest m_curKeepAliveRequest;
        private IGameServiceRequest m_curUpdateGameDataRequest;

        /// <summary>
        /// One queue per category, all filled in the constructor, so indexing with any defined
        /// category value finds a queue.
        /// </summary>
        private Dictionary<ESerializedEntityCategory, HarborMaster.GameService.CSyncQueue> m_syncQueues = new Dictionary<ESerializedEntityCategory, HarborMaster.GameService.CSyncQueue>();
        /// <summary>
        /// Guards the enqueue and counter reset in SyncData, and the begin and commit of sync
        /// transactions.
        /// </summary>
        private readonly object m_syncModificationLock = new object();
        /// <summary>
        /// Counts updates since the last queue change. It starts at the minimum, so a first
        /// triggered sync is not postponed.
        /// </summary>
        private int m_framesSinceLastSyncQueueChange = MIN_FRAMES_SINCE_LAST_SYNC_QUEUE_CHANGE;

        private int m_numConsecutiveRecoverableErrors = 0;

        public CDralaviaGenericDelegate<Action<CAsyncResponse>>          delegateSignInResponse = new CDralaviaGenericDelegate<Action<CAsyncResponse>>();
        public CDralaviaGenericDelegate<Action<CForeignHarborData>>      delegateForeignHarborResponseReceived = new CDralaviaGenericDelegate<Action<CForeignHarborData>>();
        public CDralaviaGenericDelegate<Action<int>>                     delegateForeignHarborResponseError = new CDralaviaGenericDelegate<Action<int>>();
        public CDralaviaGenericDelegate<Action>                          delegateLogoutComplete = new CDralaviaGenericDelegate<Action>();

        public float keepAliveInterval = 30f;                   // will be overriden by configuration response
        public float syncInterval = 5f;                         // will be overriden by configuration response

        public int m_maxNumConsecutiveRecoverableErrors = 4;

        /// <summary>
        /// Holds deliveries from keep-alive responses; OnUpdateManager redeems them once the game
        /// has loaded after sign-in.
        /// </summary>
        Queue<CSerializedDelivery> m_queuedDeliveries = new Queue<CSerializedDelivery>();


        public static CGameServiceManager Instance
        {
            get { return s_Instance; }
        }

        public IGameService gameService
        {
            get { return m_gameService; }
        }

        /// <summary>
        /// Assigning through this property logs the change. Setting DISABLED destroys any request
        /// still held in the three slots.
        /// </summary>
        public EGameServiceState state
        {
            get
            {
                return m_state;
            }
            set
            {
                CDralaviaDebug.Log("CGameServiceManager state from: " + m_state + " to: " + value);

                m_state = value;

                if (value == EGameServiceState.DISABLED)
                {
                    if (m_curUpdateGameDataRequest != null)
                        m_curUpdateGameDataRequest.Destroy();

                    if (m_curMainRequest != null)
                        m_curMainRequest.Destroy();

                    if (m_curKeepAliveRequest != null)
                        m_curKeepAliveRequest.Destroy();
                }
            }
        }


        /// <summary>
        /// Builds a sync queue for each category, each made for the serializable type that the
        /// category's attribute names.
        /// </summary>
        public CGameServiceManager()
        {
            var syncedModelTypes = Enum.GetValues(typeof(ESerializedEntityCategory));
            foreach (ESerializedEntityCategory categ in syncedModelTypes)
            {
                var serializableType = SerializedEntityCategoryAttribute.GetSerializableType(categ);
                m_syncQueues[categ] = new HarborMaster.GameService.CSyncQueue(serializableType);
            }
        }

        protected override void OnAddManager()
        {
            base.OnAddManager();
            s_Instance = this;
        }

        protected override void OnRemoveManager()
        {
            s_Instance = null;
            base.OnRemoveManager();
        }

        /// <summary>
        /// Losing focus only raises the sync trigger; the upload happens in a later OnUpdateManager
        /// pass. When there is no quest manager, the tutorial check passes.
        /// </summary>
        protected override void OnApplicationFocus(bool _Focus)
        {
            base.OnApplicationFocus(_Focus);
            if (_Focus == false && IsSyncGameDataAllowed())
            {
                if (CQuestManager.Instance == null || CQuestManager.Instance.IsTutorialCompleted())
                {
                    TriggerSyncGameData();
                }
            }
        }

        /// <summary>
        /// Does the same as the focus-loss case, but when the application pauses.
        /// </summary>
        protected override void OnApplicationPause(bool _PauseStatus)
        {
            CDralaviaDebug.LogWarning("Pause: " + _PauseStatus);
            base.OnApplicationPause(_PauseStatus);
            if (_PauseStatus && IsSyncGameDataAllowed())
            {
                if (CQuestManager.Instance == null || CQuestManager.Instance.IsTutorialCompleted())
                {
                    TriggerSyncGameData();
                }
            }
        }

        /// <summary>
        /// Builds the service only on the first call, from the configured type name; later calls
        /// reuse it. Each call restarts both countdowns, with the first keep-alive due after 6
        /// seconds, reinitializes the service and ends in PRE_SIGN_IN through ClearAndReset.
        /// </summary>
        public void ReInit() 
        {
            if (m_bInitialized == false) 
            {
                String gameServiceType = CRGlobals.GAME_SERVICE_TYPE;
                CDralaviaDebug.Log("Initializing GameService: " + gameServiceType);
                try {
                    EGameServiceType type = (EGameServiceType)System.Enum.Parse(typeof(EGameServiceType), gameServiceType);
                    switch (type)
                    {
                        case EGameServiceType.LOCAL:
                            m_gameService = new CLocalGameService();
                            break;
                        case EGameServiceType.HTTP:
                            m_gameService = new CHTTPGameService();
                            break;
                    }
                }
                catch (ArgumentException)
                {
                    // Enum.Parse throws ArgumentException for a name that no EGameServiceType
                    // member has, and that case is reported as a configuration error.
                    throw new GameConfigException("The string '" + gameServiceType + "' does not resolve to a valid GameService implementation.");
                }
            }

            m_secondsUntilKeepAlive = 6f;
            m_secondsUntilSyncGameData = syncInterval;

            m_gameService.ReInit();
            m_bInitialized = true;

            ClearAndReset();
        }

        /// <summary>
        /// Drops all queued changes and returns to PRE_SIGN_IN, ready for SignIn. Before the first
        /// ReInit it does nothing.
        /// </summary>
        public void ClearAndReset()
        {
            if (m_bInitialized == false) return;

            ClearAllSyncQueues();
            
            // Putting the counter at the minimum lets the next triggered sync run without waiting.
            m_framesSinceLastSyncQueueChange = MIN_FRAMES_SINCE_LAST_SYNC_QUEUE_CHANGE;

            state = EGameServiceState.PRE_SIGN_IN;
        }

        /// <summary>
        /// Each mode switch restarts the quiet-frame wait, so no upload starts within the next few
        /// updates.
        /// </summary>
        public void SetVisitModeEnabled(bool _bEnabled) 
        {
            state = _bEnabled ? EGameServiceState.VISITING : EGameServiceState.PLAYING;
            ResetFramesSinceLastSyncQueueChange();
        }

        public void SetPlayingModeEnabled()
        {
            state = EGameServiceState.PLAYING;
            ResetFramesSinceLastSyncQueueChange();
        }

        /// <summary>
        /// Valid only in PRE_SIGN_IN; the response arrives through OnSignInResponse.
        /// </summary>
        public void SignIn() 
        {
            if (m_state != EGameServiceState.PRE_SIGN_IN)
            {
                throw new GameServiceException("Invalid state for SignIn");
            }

            state = EGameServiceState.SIGNING_IN;

            // Uses the main slot, which destroys any earlier main request, such as a pending
            // foreign-harbor request.
            IGameServiceRequest request = CreateMainRequest();
            request.AddCallback(OnSignInResponse);
            request.SignIn();
        }


        /// <summary>
        /// The response goes to OnKeepAliveResponse, which CreateKeepAliveRequest attaches.
        /// </summary>
        private void KeepAlive()
        {
            if (m_state == EGameServiceState.DISABLED) return;
            CDralaviaDebug.Log("GameServiceManager: KeepAlive");
            IGameServiceRequest request = CreateKeepAliveRequest();
            request.KeepAlive();
        }

        public void SetSecondsUntilNextKeepAlive(float _seconds) 
        {
            m_secondsUntilKeepAlive = _seconds;
        }


        /// <summary>
        /// First step of logout: shows an exclusive waiting popup and listens for logic events.
        /// OnLogicAction and OnUpdateManager carry out the rest.
        /// </summary>
        public void BeginLogout()
        {
            CDralaviaDebug.Log("GameServiceManager: Beginning logout process.");
            var txt = CDralaviaLocaManager.GetInstance().Get(11422);
            CWaitingInfoPopupParams popupParams = new CWaitingInfoPopupParams("LoggingOutInfo", txt);
            CLogicManager.Instance.AddListener(this);
            CLogicManager.Instance.AddLogicExclusive<CWaitingInfoPopup>(popupParams);
        }


        /// <summary>
        /// When the waiting popup is deactivated, this stops listening and starts the logout chain.
        /// PREPARING_LOGGING_OUT waits for the keep-alive slot, LOGGING_OUT flushes pending
        /// changes, COMPLETING_LOGOUT waits for the upload, and then HandleLogoutCompleted disables
        /// the manager.
        /// </summary>
        public void OnLogicAction(CLogic _Logic, CLogicManager.EAction _Action)
        {
            if (_Logic is CWaitingInfoPopup && (_Action == CLogicManager.EAction.DEACTIVATED))
            {
                CLogicManager.Instance.RemoveListener(this);
                state = EGameServiceState.PREPARING_LOGGING_OUT;
            }
        }


        /// <summary>
        /// Ends logout in DISABLED, which destroys any remaining requests, and then notifies
        /// listeners.
        /// </summary>
        private void HandleLogoutCompleted()
        {
            CDralaviaDebug.Log("GameServiceManager: Logout complete!");
            state = EGameServiceState.DISABLED;
            if(delegateLogoutComplete != null && delegateLogoutComplete.Valid) {
                delegateLogoutComplete.Invoke();
            }
        }

        /// <summary>
        /// Called on every queue change. A triggered sync then waits until OnUpdateManager has
        /// counted back up to the minimum.
        /// </summary>
        public void ResetFramesSinceLastSyncQueueChange()
        {
            m_framesSinceLastSyncQueueChange = 0;
        }

        /// <summary>
        /// While visiting, changes to the listed categories are discarded; other categories are
        /// still queued.
        /// </summary>
        public void SyncData(ESerializedEntityCategory _categ, IJsonSerializable _serialData)
        {
            if (m_state == EGameServiceState.VISITING)
            {
                switch (_categ)
                {
                    // Visit other person's harbor - Do NOT save any data!
                    case ESerializedEntityCategory.HOMETOWN:
                    case ESerializedEntityCategory.STATIONARY:
                    case ESerializedEntityCategory.EXPANSION_ZONE:
                    case ESerializedEntityCategory.CHARACTER:
                    case ESerializedEntityCategory.PRODUCER:
                    case ESerializedEntityCategory.OLDHORSE:
                        return;
                }
            }

            // The enqueue and the counter reset happen together under the lock, so SyncGameData
            // cannot begin a transaction between them.
            lock (m_syncModificationLock)
            {
                m_syncQueues[_categ].Enqueue(_serialData);
                ResetFramesSinceLastSyncQueueChange();
            }
        }

        /// <summary>
        /// Switching to VISITING first makes SyncData drop the player's own entity categories. The
        /// request goes out through the main slot after at least one update. While a game-data
        /// upload is in flight, it is put off one update at a time.
        /// </summary>
        public void RequestForeignGame(string _playerId) 
        {
            state = EGameServiceState.VISITING;

            // We use a 1 tick delay in order to give the "CGarage" observers full control over entity states.
            Action<CTimerManager.STimer> handleTimer = t =>
            {
                // If we have caused another sync in this tick, we must wait a bit.
                if (m_curUpdateGameDataRequest == null)
                {
                    IGameServiceRequest request = CreateMainRequest();
                    request.AddCallback(OnRequestForeignHarborResponse);
                    JSONNode node = new JSONClass();
                    node["id"] = _playerId;
                    request.RequestForeignHarbor(node);
                }
                else
                {
                    t.RepeatAfterUpdates(1);
                }

                return;
            };

            CTimerManager.Instance.AddWaitForUpdates(string.Empty, 1, handleTimer);
        }


        /// <summary>
        /// Work in a pass runs in this order: service update, delivery redemption, logout state
        /// steps, countdowns, then the pending sync and the quiet-frame counter.
        /// </summary>
        protected override void OnUpdateManager(float aTimeElapsed)
        {
            base.OnUpdateManager(aTimeElapsed);

            if (updatingEnabled == false || m_bInitialized == false)
            {
                return;
            }

            if (m_state == EGameServiceState.DISABLED)
            {
                return;
            }

            m_gameService.Update(aTimeElapsed);

            // Deliveries are redeemed only while playing or preparing logout, and never while
            // visiting.
            if (m_state == EGameServiceState.PLAYING || m_state == EGameServiceState.PREPARING_LOGGING_OUT)
            {
                ProcessQueuedDeliveries();
            }

            // Leaves PREPARING_LOGGING_OUT once no keep-alive is in flight; OnKeepAliveResponse
            // empties that slot.
            if (m_state == EGameServiceState.PREPARING_LOGGING_OUT)
            {
                if (m_curKeepAliveRequest == null)
                {
                    state = EGameServiceState.LOGGING_OUT;
                }
            }

            // Once no upload is in flight, pending changes get one last trigger, but only after
            // the tutorial is complete.
            if (m_state == EGameServiceState.LOGGING_OUT) 
            {
                if (m_curUpdateGameDataRequest == null) 
                {
                    if (CQuestManager.Instance.IsTutorialCompleted() && AllSyncQueuesEmpty() == false)
                    {
                        CDralaviaDebug.Log("GameServiceManager: LOGGING_OUT: TriggerSyncGameData()");
                        TriggerSyncGameData();
                    }

                    // While the triggered sync is still postponed by the frame counter, logout
                    // waits here until that upload has started.
                    if (m_bSyncGameDataTriggered == false)
                    {
                        // This writes the field directly, so the state setter does not log this
                        // transition.
                        m_state = EGameServiceState.COMPLETING_LOGOUT;
                    }
                }   
            } 
            else if (m_state == EGameServiceState.COMPLETING_LOGOUT) 
            {
                // Waits for the last upload's response, because only its callback empties the
                // update slot.
                if(m_curUpdateGameDataRequest == null) 
                {
                    HandleLogoutCompleted();
                }
            }

            // After a keep-alive or sync fires, its countdown restarts at the full interval.
            // During the tutorial the sync countdown still restarts, but nothing is triggered.
            if (m_state == EGameServiceState.PLAYING || m_state == EGameServiceState.VISITING) 
            {
                m_secondsUntilKeepAlive -= aTimeElapsed;
                if (m_secondsUntilKeepAlive <= 0f)
                {
                    m_secondsUntilKeepAlive = keepAliveInterval;
                    KeepAlive();
                }

                m_secondsUntilSyncGameData -= aTimeElapsed;
                if (m_secondsUntilSyncGameData <= 0f) 
                {
                    m_secondsUntilSyncGameData = syncInterval;

                    if (CQuestManager.Instance == null || CQuestManager.Instance.IsTutorialCompleted())
                    {
                        TriggerSyncGameData();
                    }
                    else
                    {
                        CDralaviaDebug.LogWarning("!!! No save game syncing because TUTORIAL MODE enabled.");
                    }
                }
            }

            // Counter trace: after a queue change the counter is 0. With no further changes, this
            // block sees 0, 1, 2 and 3 and postpones each time, then sees 4 on the fifth pass and
            // uploads.
            if (m_bSyncGameDataTriggered)
            {
                if (m_framesSinceLastSyncQueueChange >= MIN_FRAMES_SINCE_LAST_SYNC_QUEUE_CHANGE)
                {
                    SyncGameData();
                }
                else
                {
                    CDralaviaDebug.LogWarning("SyncGameData scheduled but postponed: Waiting for syncs to complete. " + m_framesSinceLastSyncQueueChange);
                }
            }

            // The increment stops at the minimum, so the counter never grows past it.
            if (m_framesSinceLastSyncQueueChange < MIN_FRAMES_SINCE_LAST_SYNC_QUEUE_CHANGE)
            {
                ++m_framesSinceLastSyncQueueChange;
            }
        }


        /// <summary>
        /// Depends on the declaration order of EGameServiceState: only states declared after
        /// SIGNING_IN allow syncing.
        /// </summary>
        public bool IsSyncGameDataAllowed()
        {
            return state > EGameServiceState.SIGNING_IN;
        }


        /// <summary>
        /// Only sets a flag, so repeated calls before the upload runs still lead to one upload.
        /// </summary>
        public void TriggerSyncGameData() 
        {
            if(IsSyncGameDataAllowed()) 
            {
                m_bSyncGameDataTriggered = true;
            }
            else 
            {
                CDralaviaDebug.LogError("Called TriggerSyncGameData() in forbidden state: " + state);
            }
        }


        /// <summary>
        /// Clears the trigger and restarts the sync countdown before any check, so a refused or
        /// skipped call uses up the trigger. If an upload is still in flight, nothing is sent, and
        /// the queued changes wait for the next trigger.
        /// </summary>
        private void SyncGameData()
        {
            m_secondsUntilSyncGameData = syncInterval;
            m_bSyncGameDataTriggered = false;

            if (IsSyncGameDataAllowed() == false)
            {
                CDralaviaDebug.LogError("Called SyncGameData() in forbidden state: " + state);
                return;
            }

            if (m_curUpdateGameDataRequest != null)
            {
                CDralaviaDebug.LogWarning("GameService: UpdateGameData request still in progress. Doing nothing for now.");
                return;
            }

            // Builds one JSON object keyed by the id of each non-empty category, holding what that
            // category's queue returns when its transaction begins.
            var sender = new JSONClass();

            lock (m_syncModificationLock)
            {
                foreach (var pair in m_syncQueues)
                {
                    var categ = pair.Value;
                    if (categ.IsEmpty())
                        continue;

                    var type = (ESerializedEntityCategory)pair.Key;
                    var serConstant = SerializedEntityCategoryAttribute.GetId(type);
                    sender[serConstant] = categ.BeginSyncTransaction();
                }
            }

            // When every queue is empty, no request is created.
            if (sender.Keys.Count > 0)
            {
                try
                {
                    // If the consistency check fails, nothing is sent and the failure is reported
                    // as an error that asks for a relogin.
                    CGameServiceHelper.EnsureUpdateGameDataConsistency(sender);

                    IGameServiceRequest request = CreateUpdateGameDataRequest();
                    request.UpdateGameData(sender);
                }
                catch (GameDataConsistencyException e)
                {
                    CGameServiceHelper.HTTPLogError("GameDataConsistencyException: " + e.Message, true);

                    var errorResponse = new CErrorResponse(CErrorResponse.ERR_GAME_DATA_CONSISTENCY);
                    errorResponse.errorText = e.Message;
                    CGameServiceHelper.HandleErrorResponse(EGameServiceErrorLevel.RELOGIN, errorResponse);
                }
            }
        }

        /// <summary>
        /// Each Create method destroys the previous request in its slot and stores the new one. The
        /// keep-alive and update slots attach their response handlers here, while callers of the
        /// main slot attach their own.
        /// </summary>
        private IGameServiceRequest CreateKeepAliveRequest()
        {
            if (m_curKeepAliveRequest != null)
            {
                m_curKeepAliveRequest.Destroy();
            }

            m_curKeepAliveRequest = m_gameService.CreateRequest();
            m_curKeepAliveRequest.AddCallback(OnKeepAliveResponse);

            return m_curKeepAliveRequest;
        }

        private IGameServiceRequest CreateUpdateGameDataRequest()
        {
            if (m_curUpdateGameDataRequest != null)
            {
                m_curUpdateGameDataRequest.Destroy();
            }

            m_curUpdateGameDataRequest = m_gameService.CreateRequest();
            m_curUpdateGameDataRequest.AddCallback(OnUpdateGameDataResponse);
            return m_curUpdateGameDataRequest;
        }

        private IGameServiceRequest CreateMainRequest()
        {
            if (m_curMainRequest != null)
            {
                m_curMainRequest.Destroy();
            }

            m_curMainRequest = m_gameService.CreateRequest();
            return m_curMainRequest;
        }


        /// <summary>
        /// Only a response named SignInResponse applies server settings; the delegate receives
        /// every response, errors included.
        /// </summary>
        private void OnSignInResponse(CAsyncResponse _response)
        {
            if (_response.name == "SignInResponse")
            {
                CDralaviaDebug.Log("SignInResponse received.");
                HandleSignInResponse(_response as CSignInResponse);
            }

            if(delegateSignInResponse != null && delegateSignInResponse.Valid) {
                delegateSignInResponse.Invoke(_response);
            }
        }

        /// <summary>
        /// The slot is emptied before handling, so logout can move past PREPARING_LOGGING_OUT. On
        /// failure, the next try comes after half the interval, with a floor of 5 seconds: an
        /// interval of 30 gives 15, and 8 gives 5.
        /// </summary>
        private void OnKeepAliveResponse(CAsyncResponse _response)
        {
            m_curKeepAliveRequest.Destroy();
            m_curKeepAliveRequest = null;

            if (_response.name == "KeepAliveResponse") 
            {
                HandleKeepAliveResponse(_response as CKeepAliveResponse);
            }
            else 
            {
                HandleIllegalResponse(EGameServiceErrorLevel.IGNORE, _response);
                m_secondsUntilKeepAlive = (keepAliveInterval / 2f);
                if (m_secondsUntilKeepAlive < 5) m_secondsUntilKeepAlive = 5;
            }
        }

        /// <summary>
        /// An ok reply, or an error carrying the sequence code, commits the sent batch. Any other
        /// reply takes the relogin path.
        /// </summary>
        private void OnUpdateGameDataResponse(CAsyncResponse _response)
        {
            bool okResponse = false;

            if (_response.name == "OkResponse") 
            {
                CDralaviaDebug.Log("UpdateGameData response: Ok");
                okResponse = true;
            } 
            else if(_response.name == "ErrorResponse") // Workaround for [MongoDb sequence error]
            {
                var errorResponse =  _response as CErrorResponse;
                if (errorResponse.errorCode == CErrorResponse.ERR_SEQUENCE)
                {
                    CDralaviaDebug.Log("UpdateGameData response: Sequence, but Ok.");
                    okResponse = true;
                }
            }

            if (okResponse)
            {
                ConcludeCurrentUpdateGameDataRequest();
            }
            else
            {
                // The batch sent is dropped with the queues, as the relogin that follows does, so
                // the next sync does not find it still in flight.
                m_curUpdateGameDataRequest.Destroy();
                m_curUpdateGameDataRequest = null;
                ClearAllSyncQueues();
                HandleIllegalResponse(EGameServiceErrorLevel.RELOGIN, _response);
            }
        }

        /// <summary>
        /// Received data or an error code goes to the matching delegate. A response that is not an
        /// error response reports code 0.
        /// </summary>
        private void OnRequestForeignHarborResponse(CAsyncResponse _response) 
        {
            if (_response.name == "ForeignHarborResponse") 
            {
                var data = (_response as CForeignHarborResponse).data;

                if (delegateForeignHarborResponseReceived != null && delegateForeignHarborResponseReceived.Valid) 
                {
                    delegateForeignHarborResponseReceived.Invoke(data);
                }
            }
            else
            {
                HandleIllegalResponse(EGameServiceErrorLevel.IGNORE, _response);

                if (delegateForeignHarborResponseError != null && delegateForeignHarborResponseError.Valid) 
                {
                    var code = (_response is CErrorResponse) ? (_response as CErrorResponse).errorCode : 0;
                    delegateForeignHarborResponseError.Invoke(code);
                }
            }
        }

        /// <summary>
        /// Commits the open transaction on every queue under the lock, then empties the update slot
        /// so the next sync and the logout steps can proceed.
        /// </summary>
        private void ConcludeCurrentUpdateGameDataRequest()
        {
            m_curUpdateGameDataRequest.Destroy();
            lock (m_syncModificationLock)
            {
                foreach (var categ in m_syncQueues.Values)
                {
                    categ.CommitSyncTransaction();
                }
            }

            m_curUpdateGameDataRequest = null;
        }


        /// <summary>
        /// Logout uses this to decide whether a final sync is needed.
        /// </summary>
        private bool AllSyncQueuesEmpty() 
        {
            foreach (var categ in m_syncQueues.Values) 
            {
                if (categ.IsEmpty() == false) 
                {
                    return false;
                }
            }
            return true;
        }

        private void ClearAllSyncQueues() 
        {
            foreach (var categ in m_syncQueues.Values) 
            {
                categ.Clear();
            }
        }



        /// <summary>
        /// Ignores negative server times; otherwise it sets the game clock to the server time.
        /// </summary>
        private void SyncGameTime(int _secondsSinceEpoch)
        {
            if (_secondsSinceEpoch < 0)
            {
                // Seems to be an error!
                return;
            }

            var serverTime = new SDateTime(_secondsSinceEpoch);
            CDralaviaDebug.Log("LocalTime: " + SDateTime.Now() + " ServerTime: " + _secondsSinceEpoch);
            SDateTime.SetCurrentTime(serverTime);
        }


        /// <summary>
        /// Applies the server time and the intervals from the response. It then registers every
        /// entity the server returned, per category, as already synced in that category's queue.
        /// </summary>
        private void HandleSignInResponse(CSignInResponse _response) 
        {
            SyncGameTime(_response.data.serverTime);

            keepAliveInterval = _response.data.keepAliveInterval;
            syncInterval = _response.data.syncInterval;
            CDralaviaDebug.Log("syncInterval: " + syncInterval + " keepAliveInterval: " + keepAliveInterval);

            // Mark existing Entities in SyncQueues as already synced:

            var syncedModelTypes = Enum.GetValues(typeof(ESerializedEntityCategory));
            foreach (ESerializedEntityCategory categ in syncedModelTypes)
            {
                var entityList = _response.data.game.GetOrCreateEntityList(categ);
                for (int i = 0, cnt = entityList.Count; i < cnt; i += 1)
                {
                    m_syncQueues[categ].AddAsAlreadySynced(entityList[i]);
                }
            }
        }

        /// <summary>
        /// Deliveries are only queued here; OnUpdateManager redeems them later.
        /// </summary>
        private void HandleKeepAliveResponse(CKeepAliveResponse _response)
        {
            SyncGameTime(_response.data.serverTime);

            for (int i = 0; i < _response.data.deliveries.Count; ++i)
            {
                CSerializedDelivery delivery = (CSerializedDelivery)_response.data.deliveries[i];
                m_queuedDeliveries.Enqueue(delivery);
            }
        }

        /// <summary>
        /// Returns early until the game logic has finished loading after sign-in, leaving the
        /// deliveries queued. Otherwise it drains the whole queue in one pass, and a delivery whose
        /// redemption throws is logged while the loop goes on. Afterwards the quiet-frame counter
        /// is reset, which delays the next upload.
        /// </summary>
        private void ProcessQueuedDeliveries()
        {
            //Check if deliveries can be processed at all! PlayerModels are needed for Quests!
            if (CGameLogic.currentInstance == null
                || !CGameLogic.currentInstance.LoadupAfterSignInComplete)
            {
                return;
            }

            if (m_queuedDeliveries.Count > 0)
            {
                while (m_queuedDeliveries.Count > 0)
                {
                    CSerializedDelivery delivery = m_queuedDeliveries.Dequeue();

                    try
                    {
                        CDeliveryManager.Instance.RedeemDelivery(delivery);
                    }
                    catch (Exception)
                    {
                        CDralaviaDebug.LogError("Could not process delivery: " + delivery.mongoId + " (Trying again next time)");
                    }
                }

                if (CQuestManager.Instance.IsTutorialCompleted())
                {
                    CGarageManager.Instance.CheckForNewEntitiesAndNotify();
                }
                ResetFramesSinceLastSyncQueueChange();
            }
        }

        /// <summary>
        /// Wraps any response that is not an error response in an unexpected-response error that
        /// names the response and the state, then passes it on at the given level.
        /// </summary>
        public void HandleIllegalResponse(EGameServiceErrorLevel _level, CAsyncResponse _response) 
        {
            CErrorResponse error = _response as CErrorResponse;
            if (error == null)
            {
                error = new CErrorResponse(CErrorResponse.ERR_UNEXPECTED_RESPONSE);
                error.errorText = "GameServiceManager: Unhandled response: " + _response.name + " in state " + m_state;
            }
            CGameServiceHelper.HandleErrorResponse(_level, error);
        }


        public void DebugPrintSyncedData()
        {
            foreach (var categ in m_syncQueues.Values)
            {
                categ.DebugPrintAlreadySynced();
            }
        }
    }
}
