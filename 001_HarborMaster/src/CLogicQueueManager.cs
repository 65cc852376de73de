/*
 * Holds a first-in, first-out queue of logic types with optional parameters, and starts them one
 * at a time through CLogicManager once no popup logic is active. Popup logics report their start
 * and end through PopupLogicActivated and PopupLogicDeactivated. Starts count at once, while ends
 * are gathered and subtracted in the next update, which then fires delegatePopupLogicDeactivated.
 * Each update also holds the queue while a tutorial circle has a provider or the loading screen is
 * enabled, and waits at least ten updates between two starts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//-- Name  CLogicQueueManager --------------------------------------------------
/// <summary>
/// Queues logic that should be called once there is no generic popup dialog, or any popup dialog logic
/// active anymore
/// </summary>
//------------------------------------------------------------------------------

public class CLogicQueueManager : CDralaviaManagerBase
{
    private static CLogicQueueManager s_Instance;
    private List<LogicQueueItem> m_LogicQueue = new List<LogicQueueItem>();
    /// <summary>
    /// Number of popups currently open; it must be zero before a queued logic starts.
    /// </summary>
    private int m_ActiveLogics = 0;
    /// <summary>
    /// Ends reported since the last update; the update subtracts them from m_ActiveLogics.
    /// </summary>
    private int m_DeactivatedLogics = 0;
    /// <summary>
    /// Countdown of updates before the next queued logic may start; it drops every update,
    /// including blocked ones.
    /// </summary>
    private int m_WaitLogicUpdate = 0;
    public CDralaviaGenericDelegate<System.Action> delegatePopupLogicDeactivated;

    public static CLogicQueueManager Instance
    {
        get { return s_Instance; }
    }

    /// <summary>
    /// Replaces the list and drops all items that have not started; logics already started are not
    /// touched.
    /// </summary>
    public void ClearQueue()
    {
        m_LogicQueue = new List<LogicQueueItem>();
    }

    public void QueueLogic<T>(CLogicParams parameters)
    {
        m_LogicQueue.Add(new LogicQueueItem { LogicType = typeof(T), Parameters = parameters });
    }

    public void QueueLogic<T>() where T : CLogic
    {
        m_LogicQueue.Add(new LogicQueueItem { LogicType = typeof(T) });
    }

    public void QueueLogic(Type logicType)
    {
        m_LogicQueue.Add(new LogicQueueItem { LogicType = logicType });
    }

    public void QueueLogic(Type logicType, CLogicParams parameters)
    {
        m_LogicQueue.Add(new LogicQueueItem { LogicType = logicType, Parameters = parameters });
    }

    public bool IsAnyPopupLogicActive()
    {
        return m_ActiveLogics > 0;
    }

    public bool IsAnyLogicQueued()
    {
        return m_LogicQueue.Count > 0;
    }

    /// <summary>
    /// Tries four places in turn and stops at the first hit: an existing logic with that
    /// identifier, a pending add command, a pending remove command, then the first queued item
    /// whose parameters carry the identifier. Each call removes at most one item, and queued items
    /// without parameters never match.
    /// </summary>
    public void RemoveQueuedOrActiveLogic( string _identifier )
    {
        bool logicRemoved = CLogicManager.Instance.RemoveLogicByIdentifier( _identifier );
        if( !logicRemoved )
            logicRemoved = CLogicManager.Instance.RemoveLogicCommand(CLogicCommand.ECommand.ADD, _identifier);
        if( !logicRemoved )
            logicRemoved = CLogicManager.Instance.RemoveLogicCommand(CLogicCommand.ECommand.REMOVE, _identifier);
        if( !logicRemoved )
        {
            for( int i=0; i<m_LogicQueue.Count; ++i )
            {
                LogicQueueItem item = m_LogicQueue[i];
                if( item.Parameters != null && item.Parameters.m_Identifier == _identifier )
                {
                    m_LogicQueue.Remove( item );
                    break;
                }
            }
        }
    }

    public void PopupLogicActivated()
    {
        m_ActiveLogics++;
    }

    public bool IsLogicQueuedOrActive<T>() where T : CLogic
    {
        if( CLogicManager.Instance.IsLogicInCreation<T>() )
            return true;
        if( CLogicManager.Instance.GetLogic<T>() != null )
            return true;

        foreach( LogicQueueItem item in m_LogicQueue )
        {
            // Exact type match, so a queued subclass of T does not count.
            if( item.LogicType == typeof( T ) )
            {
                return true;
            }
        }

        return false;
    }

    public bool IsLogicQueuedOrActive( string _identifier )
    {
        if( CLogicManager.Instance.IsLogicInCreation( _identifier ) )
            return true;
        if( CLogicManager.Instance.GetLogicByIdentifier( _identifier ) != null )
            return true;

        foreach( LogicQueueItem item in m_LogicQueue )
        {
            if( item.Parameters != null )
            {
                if( item.Parameters.m_Identifier == _identifier )
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void PopupLogicDeactivated()
    {
        m_DeactivatedLogics++;

        // m_ActiveLogics already has earlier ends subtracted, so this fires when more popups ended
        // since the last update than were counted as open.
        if( m_DeactivatedLogics > m_ActiveLogics )
        {
            CDralaviaDebug.LogError(
                "+++ More Popup Logics were deactivated than activated! " +
                "+++ Did you forget to call base.OnStart()/base.OnEnd() in one of your 'isPopup = true'-Logic's overridden OnStart()/OnEnd() methods?" );
        }
    }

    protected override void OnAddManager()
    {
        s_Instance = this;
        base.OnAddManager();
    }

    protected override void OnRemoveManager()
    {
        s_Instance = null;

        base.OnRemoveManager();
    }

    protected override void OnUpdateManager( float aTimeElapsed )
    {
        base.OnUpdateManager( aTimeElapsed );

        // Example: with 2 active and 2 ended, active becomes 0 and the delegate fires; 3 ended
        // against 2 active would give -1, which is clamped to 0.
        if( m_DeactivatedLogics > 0 )
        {
            m_ActiveLogics -= m_DeactivatedLogics;
            m_DeactivatedLogics = 0;

            if( m_ActiveLogics < 0 )
                m_ActiveLogics = 0;

            if( delegatePopupLogicDeactivated != null && delegatePopupLogicDeactivated.Valid == true )
            {
                delegatePopupLogicDeactivated.Invoke();
            }
        }

        m_WaitLogicUpdate--;

        bool isLoadingScreenActive = CLoadingScreen.currentInstance != null && CLoadingScreen.currentInstance.Enabled;
        bool isTutorialBoundActive = RailWorld.CTutorialCircleBehaviour.Instance != null && RailWorld.CTutorialCircleBehaviour.Instance.Provider != null;

        // The checks run in order: tutorial, then loading screen, then the normal start condition;
        // the empty branches keep the queue waiting.
        if( isTutorialBoundActive )
        {
            // tutorial is currently active, don't allow any other queued logic to start.
        }
        else if( isLoadingScreenActive )
        {
            // Waiting for loading screen to disappear
        }
        else if( m_ActiveLogics == 0 && m_LogicQueue.Count > 0 && m_WaitLogicUpdate <= 0 )
        {
            LogicQueueItem item = m_LogicQueue[0];
            m_LogicQueue.RemoveAt(0);
            // The next item then waits at least ten more updates, even if no popup reports itself
            // active.
            m_WaitLogicUpdate = 10;

            CLogic newLogic = CLogicManager.Instance.AddLogic( item.LogicType, item.Parameters, true );
        }
    }
}
