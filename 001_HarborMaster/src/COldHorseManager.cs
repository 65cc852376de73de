/*
 * Holds serialized copies of old horses, gives each a UID, and sends changes to the game service
 * as clones. AddOldHorse and GenerateHorseFromOld mark entries dirty. GenerateHorseFromOld removes
 * the entry and syncs it as destroyed right away, because the update loop only walks the list.
 * OnUpdateManager syncs dirty entries only while UpdatingEnabled is true, and OnAddManager starts
 * it as false. Serialize and OnDeSerialize exchange clones with a container, and loaded entries
 * get new UIDs and start clean.
 */
using Dralavia;
using HarborMaster;
using System.Collections.Generic;
using UnityEngine;

//////////////////////////////////////////////////////////////////////////
public class COldHorseManager : CSerializableManagerBase
{
	//////////////////////////////////////////////////////////////////////////
	private List<CSerializedOldHorse> m_OldHorses = new List<CSerializedOldHorse>();
	private CUIDAllocator<CSerializedOldHorse> m_UIDAllocator = new CUIDAllocator<CSerializedOldHorse>();
	/// <summary>
	/// Set when any entry changes, so OnUpdateManager can skip the scan when nothing is dirty.
	/// </summary>
	private bool m_bDirty = false;
	//////////////////////////////////////////////////////////////////////////

	//////////////////////////////////////////////////////////////////////////
	static COldHorseManager s_Instance = null;
	public static COldHorseManager Instance
	{
		get { return s_Instance; }
	}
	//////////////////////////////////////////////////////////////////////////


	//////////////////////////////////////////////////////////////////////////
	public void Clear()
	{
		m_OldHorses.Clear();
		// The list and the UID allocator are cleared together, so no UID stays registered for a
		// horse that is gone.
		m_UIDAllocator.Clear();
	}

	public void AddOldHorse( CEntityHorse _horse )
	{
		CSerializedOldHorse newOldHorse = new CSerializedOldHorse();
		m_UIDAllocator.AllocateAndRegisterUID( newOldHorse );
		newOldHorse.FromHorse( _horse );
		// id mirrors the allocated UID while the entry is listed; GenerateHorseFromOld sets it to
		// -1.
		newOldHorse.id = newOldHorse.uid;

		newOldHorse.m_bDirty = true;
		m_OldHorses.Add( newOldHorse );
		m_bDirty = true;
	}

	public void GenerateHorseFromOld( int oldHorseIdx )
	{
		// The list indexer throws for an index outside 0..Count-1.
		CSerializedOldHorse newOldHorse = m_OldHorses[oldHorseIdx];

		m_OldHorses.Remove(newOldHorse);
		m_UIDAllocator.FreeUID(newOldHorse);

		newOldHorse.destroyed = true;
		newOldHorse.id = -1;
		newOldHorse.m_bDirty = true;
		m_bDirty = true;

		// Sent immediately, because the entry is no longer in m_OldHorses for OnUpdateManager to
		// find.
		CGameServiceManager.Instance.SyncData( ESerializedEntityCategory.OLDHORSE, newOldHorse.Clone() as CSerializedOldHorse );
	}

	public int GetNumOldHorses()
	{
		return m_OldHorses.Count;
	}

	public CSerializedOldHorse GetOldHorseData( int _idx )
	{
		if( _idx < 0 || _idx >= m_OldHorses.Count )
		{
			// An out-of-range index returns a new empty entry, neither listed nor registered,
			// instead of throwing.
			return new CSerializedOldHorse();
		}
		return m_OldHorses[_idx];
	}

	//////////////////////////////////////////////////////////////////////////
	protected override void OnAddManager()
	{
		base.OnAddManager();

		s_Instance = this;

		UpdatingEnabled = false;
	}

	protected override void OnRemoveManager()
	{
		base.OnRemoveManager();

		s_Instance = null;
	}

	protected override void OnUpdateManager( float _TimeElapsed )
	{
		base.OnUpdateManager( _TimeElapsed );
		// OnAddManager sets this to false, so nothing syncs until updating is enabled.
		if( UpdatingEnabled == false ) return;

		if( m_bDirty )
		{
			foreach( CSerializedOldHorse oh in m_OldHorses )
			{
				if( oh.m_bDirty )
				{
					CGameServiceManager.Instance.SyncData( ESerializedEntityCategory.OLDHORSE, oh.Clone() as CSerializedOldHorse );
					oh.m_bDirty = false;
				}
			}

			m_bDirty = false;
		}
	}
	
	//////////////////////////////////////////////////////////////////////////
	public override CSerializedEntityListContainer Serialize()
	{
		CSerializedEntityListContainer container = new CSerializedEntityListContainer();

		foreach( CSerializedOldHorse oh in m_OldHorses )
		{
			container.AddEntity( ESerializedEntityCategory.OLDHORSE, oh.Clone() as CSerializedOldHorse );
		}

		return container;
	}

	//////////////////////////////////////////////////////////////////////////
	public override void OnDeSerialize( CSerializedEntityListContainer _container )
	{
		CSerializedEntityList oldhorses = _container.GetEntityListOrNull( ESerializedEntityCategory.OLDHORSE );
		if( oldhorses != null && oldhorses.Count > 0 )
		{
			for( int i = 0; i < oldhorses.Count; ++i )
			{
				// Loaded entries are cloned, start clean so they are not synced straight back, and
				// get UIDs from this allocator.
				CSerializedOldHorse newOldHorse = oldhorses[i].Clone() as CSerializedOldHorse;
				newOldHorse.m_bDirty = false;
				m_UIDAllocator.AllocateAndRegisterUID( newOldHorse );
				m_OldHorses.Add( newOldHorse );
			}
		}
	}

	//////////////////////////////////////////////////////////////////////////
}
