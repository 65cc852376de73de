/*
 * Starts a list of logics one after another, each only after the previous one reports that it has
 * started. Add queues types with optional parameters, and BeginLoading records the total and
 * registers as a CLogicManager listener. Each STARTED event for the current logic fires
 * delegateLogicStarted and loads the next one. When the queue runs empty, delegateAllLogicsStarted
 * fires and AllFinished turns true; the listener stays registered until Deinit.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class CLogicsBulkLoader : ILogicManagerListener
{
    public class CLogicLoadData
    {
        public Type type;
        public CLogicParams param;
        public CLogic logic;
    }

    Queue<CLogicLoadData> m_logicsToLoad = new Queue<CLogicLoadData>();
    CLogicLoadData m_curLoaded;
    int m_numLogicsToLoad;
    bool m_bLoadingStarted;
    bool m_loadingInProgress;

    public CDralaviaGenericDelegate<Action> delegateAllLogicsStarted;
    public CDralaviaGenericDelegate<Action<CLogicLoadData>> delegateLogicStarted;

    //----------------------------------------------------------------------------

    public void Add(Type _type, CLogicParams _params = null)
    {
        CLogicLoadData loadData = new CLogicLoadData();
        loadData.type = _type;
        loadData.param = _params;
        m_logicsToLoad.Enqueue( loadData );
    }

    public void BeginLoading()
    {
        m_bLoadingStarted = true;
        m_loadingInProgress = true;
        // The total is taken here, so it counts only logics added before this call.
        m_numLogicsToLoad = m_logicsToLoad.Count;
        CLogicManager.Instance.AddListener( this );
        LoadNextLogic();
    }

    public bool LoadingStarted()
    {
        return m_bLoadingStarted;
    }

    public bool AllFinished()
    {
        return m_bLoadingStarted && !m_loadingInProgress;
    }

    public float GetPercentLoaded()
    {
        // Counts items taken from the queue, not logics that have started. Example: with four
        // logics, after the first AddLogic the result is (4 - 3) / 4 = 0.25, before that logic has
        // started. With nothing to load it returns 0 even though loading is finished.
        if( m_numLogicsToLoad == 0 )
            return 0;

        return (float)( m_numLogicsToLoad - m_logicsToLoad.Count ) / (float)m_numLogicsToLoad;
    }

    private void LoadNextLogic()
    {
        if( m_logicsToLoad.Count > 0 )
        {
            CLogicLoadData loadData = m_logicsToLoad.Dequeue();

            loadData.logic = CLogicManager.Instance.AddLogic( loadData.type, loadData.param, false );
            m_curLoaded = loadData;
        }
        else
        {
            // When the queue is empty at BeginLoading this runs at once, so the all-started
            // delegate fires inside BeginLoading.
            m_loadingInProgress = false;
            TriggerAllLogicsStarted();
        }
    }

    public void Deinit()
    {
        CLogicManager.Instance.RemoveListener( this );
        m_logicsToLoad.Clear();
        m_curLoaded = null;
        m_loadingInProgress = false;
        m_bLoadingStarted = false;
    }

    //----------------------------------------------------------------------------

    public void OnLogicAction( CLogic _Logic, CLogicManager.EAction _Action )
    {
        if( _Action == CLogicManager.EAction.STARTED )
        {
            // STARTED events for other logics, or for the current one before its m_bStarted is
            // set, are ignored.
            if( m_curLoaded != null && _Logic == m_curLoaded.logic && _Logic.m_bStarted )
            {
                TriggerLogicStarted( m_curLoaded );
                LoadNextLogic();
            }
            else
            {
                // prevent overlapping logic loads to disturb data.
            }
        }
    }

    //------------------- trigger events ------------------------

    private void TriggerLogicStarted( CLogicLoadData _loadData )
    {
        CDralaviaDebug.Log( "Logic loaded and started: " + _loadData.type.Name );

        if( delegateLogicStarted != null && delegateLogicStarted.Valid == true )
        {
            delegateLogicStarted.Invoke( _loadData );
        }
    }

    private void TriggerAllLogicsStarted()
    {
        CDralaviaDebug.Log( "All logics loaded and started!" );
        if( delegateAllLogicsStarted != null && delegateAllLogicsStarted.Valid == true )
        {
            delegateAllLogicsStarted.Invoke();
        }
    }

    private void DebugPrintLogics()
    {
    }
}
