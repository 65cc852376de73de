/*
 * Calls OnDralaviaEvent on each listener in list order for every dispatched event, passing a
 * source that defaults to the dispatcher or the object given at construction. While a dispatch
 * loop runs, adds and removes are queued in side lists and applied after it ends, so the list is
 * not changed during enumeration. Queued adds are applied before queued removes.
 */
using System.Collections.Generic;
using UnityEngine;

public class CDralaviaEventDispatcher
{
	private List<IDralaviaEventListener> m_Listeners = new List<IDralaviaEventListener>();
	
	/// <summary>
	/// True only while the listener loop in DispatchDralaviaEvent runs; it routes adds and removes
	/// to the queues.
	/// </summary>
	private bool m_bLockedForModification;
	private List<IDralaviaEventListener> m_AddedListeners;
	private List<IDralaviaEventListener> m_RemovedListeners;
	
	private object m_source;
	
	public CDralaviaEventDispatcher()
	{
		m_source = this;
	}
	
	public CDralaviaEventDispatcher(object aSource)
	{
		m_source = aSource;
	}
	
	public void AddDralaviaEventListener(IDralaviaEventListener aEventListener)
	{
		if(!m_bLockedForModification)
		{
			m_Listeners.Add(aEventListener);			
		}
		else
		{
			if(m_AddedListeners == null)
				m_AddedListeners = new List<IDralaviaEventListener>();
			
			m_AddedListeners.Add(aEventListener);
		}
	}
	
	public void RemoveDralaviaEventListener(IDralaviaEventListener aEventListener)
	{
		if(!m_bLockedForModification)
		{
			m_Listeners.Remove(aEventListener);
		}
		else
		{
			if(m_RemovedListeners == null)
				m_RemovedListeners = new List<IDralaviaEventListener>();
			
			m_RemovedListeners.Add(aEventListener);
		}
		
	}
	
	public void RemoveAllDralaviaEventListeners()
	{
		// This swaps the list at once even during a dispatch; the running loop keeps enumerating
		// the old list.
		m_Listeners = new List<IDralaviaEventListener>();
	}
	
	public void DispatchDralaviaEvent(int aEventId)
	{
		DispatchDralaviaEvent(m_source, aEventId, null);
	}
	
	public void DispatchDralaviaEvent(int aEventId, object aEventData)
	{
		DispatchDralaviaEvent(m_source, aEventId, aEventData);
	}
	
	public void DispatchDralaviaEvent(object aSource, int aEventId, object aEventData)	
	{
		
		m_bLockedForModification = true;

		foreach(IDralaviaEventListener ENL in m_Listeners)
		{
			ENL.OnDralaviaEvent(aSource, aEventId, aEventData);				
		}
		
		m_bLockedForModification = false;
		
		// Adds go in before removes, so a listener added and removed during one dispatch ends up
		// removed. List.Remove drops only the first match, so a listener added twice needs two
		// removals.
		if(m_AddedListeners != null)
		{
			foreach(IDralaviaEventListener ENL in m_AddedListeners)
			{
				m_Listeners.Add(ENL);
			}
			
			m_AddedListeners = null;
		}
		
		if(m_RemovedListeners != null)
		{
			foreach(IDralaviaEventListener ENL in m_RemovedListeners)
			{
				m_Listeners.Remove(ENL);
			}
			
			m_RemovedListeners = null;
		}
	}
}
