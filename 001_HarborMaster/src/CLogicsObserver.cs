/*
 * Waits until each logic in a given list reports started, then fires delegateAllLogicsStarted.
 * BeginObserving registers with CLogicManager and checks once right away, and each later STARTED
 * event from any logic checks again.
 */
using System;
using System.Collections.Generic;

public class CLogicsObserver : ILogicManagerListener
{
    List<CLogic> m_logicsToObserve = new List<CLogic>();

    public CDralaviaGenericDelegate<Action> delegateAllLogicsStarted;

    public void Add(CLogic _logic)
    {
        m_logicsToObserve.Add( _logic );
    }

    public void BeginObserving()
    {
        CLogicManager.Instance.AddListener( this );
        CheckAllLogics();
    }

    public void Deinit()
    {
        CLogicManager.Instance.RemoveListener( this );
        m_logicsToObserve.Clear();
    }

    //----------------------------------------------------------------------------

    public void OnLogicAction( CLogic _Logic, CLogicManager.EAction _Action )
    {
        if( _Action == CLogicManager.EAction.STARTED )
        {
            CheckAllLogics();
        }
    }

    private void CheckAllLogics()
    {
        // Stops at the first logic that has not started, while an empty list passes and fires the
        // delegate. Once all have started, each further STARTED event fires it again until Deinit.
        foreach( var l in m_logicsToObserve )
        {
            if( !l.m_bStarted )
            {
                return;
            }
        }

        if( delegateAllLogicsStarted != null && delegateAllLogicsStarted.Valid == true )
        {
            delegateAllLogicsStarted.Invoke();
        }
    }

    private void DebugPrintLogics()
    {
        CDralaviaDebug.Log( "---" );

        foreach( var logic in m_logicsToObserve )
        {
            CDralaviaDebug.Log( "Logic: " + logic.GetType().FullName + " started: " + logic.m_bStarted );
        }

        CDralaviaDebug.Log( "---" );
    }
}
