/*
 * Keeps the registry of exhibitions and of exhibition links, each given an id by its own
 * allocator, and publishes their lifecycle through delegate events. OnAddManager sets the
 * singleton before initializing the random generator and the spawner, because the spawner's Init
 * reads CExhibitionManager.Instance. Each OnUpdateManager pass updates the exhibitions and pushes
 * every dirty exhibition and link to the game service through SyncData. It removes aborted
 * exhibitions and claimed links only after their enumeration ends, and then lets the spawner run.
 * OnDeSerialize rebuilds exhibitions before links, then post-processes the links once all of them
 * are registered.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


using Dralavia;
using Dralavia.Utils;


namespace HorseFarm.Exhibitions
{
	public class CExhibitionManager : CSerializableManagerBase
	{
		//statics
		static CExhibitionManager s_Instance = null;
		
		//events
		public CDralaviaGenericDelegate<Action<CExhibition>> DelegateExhibitionAdded;
		/// <summary>
		/// Raised in OnUpdateManager after the exhibition's id is freed, so listeners such as the
		/// spawner count the set without it.
		/// </summary>
		public CDralaviaGenericDelegate<Action<CExhibition>> DelegateExhibitionRemoved;
		public CDralaviaGenericDelegate<Action<CExhibitionStartedEventData>> DelegateExhibitionStarted;
		/// <summary>
		/// This event and the state-changed one are raised only through NotifyExhibitionClaimed and
		/// NotifyExhibitionStateChanged; the manager's own update and load paths never fire them.
		/// </summary>
		public CDralaviaGenericDelegate<Action<CExhibitionClaimedEventData>> DelegateExhibitionClaimed;
		public CDralaviaGenericDelegate<Action<CExhibition, CExhibition.EState>> DelegateExhibitionStateChanged;

		//uid allocators
		private CUIDAllocator<CExhibition> m_uidAllocatorExhibitions = new CUIDAllocator<CExhibition>(0, 0x7FFFFFFF); // max signed int32
		/// <summary>
		/// Links draw from a separate id space, so an exhibition and a link can carry the same
		/// number.
		/// </summary>
		private CUIDAllocator<CExhibitionLink> m_uidAllocatorExhibitionLinks = new CUIDAllocator<CExhibitionLink>(0, 0x7FFFFFFF); // max signed int32

		//configuration items
		private CExhibitionWinChanceData m_baseWinChanceData = new CExhibitionWinChanceData();
		private CResourceTable m_requirementPremiumBuyCost = null; //internally initialized in FetchStaticConfigValues
		/// <summary>
		/// Read from the ItemBuyAmount config value; stays zero until OnAddManager runs.
		/// </summary>
		private int m_itemAmountIncreasePerBuy = 0;

		//delayed remove exhibitions (placed here to avoid unlimited allocations)
		private List<CExhibition> m_exhibsToRemove = new List<CExhibition>();
		private List<CExhibitionLink> m_exhibLinksToRemove = new List<CExhibitionLink>();

		private CRandomExhibitionGenerator m_randomExhibitionGenerator = new CRandomExhibitionGenerator();
		private CExhibitionSpawner m_ExhibitionSpawner = new CExhibitionSpawner();

		public CExhibitionManager() 
			: base()
		{
			//empty
		}

		public static CExhibitionManager Instance
		{
			get
			{
				return( s_Instance );
			}
		}

		/// <summary>
		/// Empties both pending-removal lists and both allocators without raising
		/// DelegateExhibitionRemoved or syncing anything; the singleton and the config values stay
		/// as they were.
		/// </summary>
		public void Clear()
		{
			m_exhibsToRemove.Clear();
			m_exhibLinksToRemove.Clear();

			m_uidAllocatorExhibitionLinks.Clear();
			m_uidAllocatorExhibitions.Clear();
		}

		/// <summary>
		/// The singleton is set before the spawner's Init, which reads CExhibitionManager.Instance
		/// and subscribes to DelegateExhibitionRemoved; config is fetched first, so its values are
		/// in place before either helper starts.
		/// </summary>
		protected override void OnAddManager()
		{
			base.OnAddManager();

			s_Instance = this;
			FetchStaticConfigValues();

			m_randomExhibitionGenerator.Init();
			m_ExhibitionSpawner.Init();
		}

		private void FetchStaticConfigValues()
		{
			CGlobalValue exhibsConfig = CStaticDataManager.Instance.GetValue("Exhibitions");
			CGlobalValue winChanceBonus = exhibsConfig.GetChild("WinChanceBonus");

			//win chance data
			m_baseWinChanceData.fChanceReq1 = winChanceBonus.GetChildValue<float>("req1");
			m_baseWinChanceData.fChanceReq2 = winChanceBonus.GetChildValue<float>("req2");
			m_baseWinChanceData.fChanceOpt = winChanceBonus.GetChildValue<float>("opt");

			m_requirementPremiumBuyCost = exhibsConfig.GetChildValue<CResourceTable>("reqPremiumBuyCost");
			m_itemAmountIncreasePerBuy = exhibsConfig.GetInt("ItemBuyAmount");
		}

		/// <summary>
		/// Once this runs, CExhibitionManager.Instance returns null for every caller, including the
		/// spawner.
		/// </summary>
		protected override void OnRemoveManager()
		{
			base.OnRemoveManager();

			s_Instance = null;
		}

		public CExhibitionWinChanceData GetBaseWinChanceData()
		{
			return (m_baseWinChanceData);
		}

		public CResourceTable RequirementPremiumBuyCost { get { return( m_requirementPremiumBuyCost ); } }
		public int ItemAmountIncreasePerBuy { get { return( m_itemAmountIncreasePerBuy ); } }

		/// <summary>
		/// Only gates the time-limited timer in the spawner's Update; top-ups after a removal or at
		/// sign-in still run while this is false.
		/// </summary>
		public bool ExhibitionSpawnEnabled
		{
			get { return( m_ExhibitionSpawner.m_Enabled ); }
			set { m_ExhibitionSpawner.m_Enabled = value; }
		}
		public CExhibitionSpawner ExhibitionSpawner { get{ return( m_ExhibitionSpawner ); } }
		public CRandomExhibitionGenerator RandomExhibitionGenerator { get{ return( m_randomExhibitionGenerator ); } }

		// exhibition access methods

		// get num active exhibitions
		public int NumActiveExhibitions { get{ return( m_uidAllocatorExhibitions.NumRegisteredObjects ); } }
		/// <summary>
		/// Counts only ACTIVE exhibitions whose time-limit flag matches, so hidden or aborted ones
		/// that are still registered are left out; the spawner passes false for its normal caps and
		/// true for the time-limited cap.
		/// </summary>
		public int CountActiveExhibitions(bool _bTimeLimited)
		{
			int count = 0;
			foreach( CExhibition exhib in m_uidAllocatorExhibitions.RegisteredObjects )
			{
				if( exhib.State == CExhibition.EState.ACTIVE && exhib.IsTimeLimited == _bTimeLimited )
				{
					count++;
				}
			}

			return( count );
		}

		// return all exhibitions
		public Dictionary<int, CExhibition>.ValueCollection ActiveExhibitionsList { get{ return( m_uidAllocatorExhibitions.RegisteredObjects ); } }

		// exhibition link access methods

		// return all exhibition links
		public Dictionary<int, CExhibitionLink>.ValueCollection ActiveExhibitionLinksList { get{ return( m_uidAllocatorExhibitionLinks.RegisteredObjects ); } }

		public void CalculateOfflineProgress( HarborMaster.CSignInData data )
		{
			m_ExhibitionSpawner.CalculateOfflineProgress( data.timeLastUpdate );
		}

		/// <summary>
		/// The id is registered before Init, and the added event fires for loaded and new
		/// exhibitions alike.
		/// </summary>
		internal void AddExhibition( CExhibition exhib, bool _isNew )
		{
			// allocate and register uid
			m_uidAllocatorExhibitions.AllocateAndRegisterUID( exhib );

			exhib.Init();

			//set it as new and set it active
			if( _isNew )
			{
				// New exhibitions are started and flagged dirty, so the next OnUpdateManager syncs
				// them; restored ones keep their loaded state.
				exhib.IsNew = true;
				exhib.Start();
				exhib.IsDirty = true;
			}

			//propagate event
			if( DelegateExhibitionAdded != null && DelegateExhibitionAdded.Valid )
			{
				DelegateExhibitionAdded.Invoke(exhib);
			}
		}

		/// <summary>
		/// Starts the link and computes its win chance before registering it for a new id; it
		/// always returns true.
		/// </summary>
		public bool StartExhibition( CExhibitionLink exhibLink )
		{
			// enter exhibiting state, gather data
			exhibLink.Start();
			exhibLink.CalculateWinChance();

			//register link
			AddExhibitionLink( exhibLink );

			//propagate event
			if( DelegateExhibitionStarted != null && DelegateExhibitionStarted.Valid )
			{
				CExhibitionStartedEventData eventData = new CExhibitionStartedEventData();
				eventData.ExhibLink = exhibLink;
				DelegateExhibitionStarted.Invoke(eventData);
			}

			return( true );
		}

		private void AddExhibitionLink( CExhibitionLink exhibLink )
		{
			m_uidAllocatorExhibitionLinks.AllocateAndRegisterUID( exhibLink );
		}

		public CExhibition GetExhibitionByUIDOrNull( int _uid )
		{
			CExhibition exhib = m_uidAllocatorExhibitions.GetObjectByUIDOrNull(_uid);
			return( exhib );
		}

		public CExhibitionLink GetExhibitionLinkByUIDOrNull( int _uid )
		{
			CExhibitionLink exhibLink = m_uidAllocatorExhibitionLinks.GetObjectByUIDOrNull(_uid);
			return( exhibLink );
		}

		/// <summary>
		/// Linear scan that returns the first link whose horse uid matches and skips links without
		/// a horse; returns null when nothing matches.
		/// </summary>
		public CExhibitionLink FindExhibitionLinkByHorseUID(int _horseUID)
		{
			CExhibitionLink link = null;
			var val = m_uidAllocatorExhibitionLinks.RegisteredObjects.GetEnumerator();
			while( val.MoveNext() )
			{
				if( val.Current.Horse != null && val.Current.Horse.uid == _horseUID )
				{
					link = val.Current;
					break;
				}
			}
			return link;
		}

		/// <summary>
		/// Only HIDDEN exhibitions are asked to abort; any exhibition that ends up ABORTED is freed
		/// in the next OnUpdateManager pass.
		/// </summary>
		public void TryAbortHiddenExhibitions()
		{
			// try to abort hidden exhibitions
			foreach( var e in ActiveExhibitionsList )
			{
				if( e.State == CExhibition.EState.HIDDEN )
				{
					e.TryAbort();
				}
			}
		}

		protected override void OnUpdateManager( float aTimeElapsed )
		{
			base.OnUpdateManager(aTimeElapsed);

			SDateTime currentDateTime = SDateTime.Now();

			// update + serialize exhibitions
			foreach( CExhibition exhib in m_uidAllocatorExhibitions.RegisteredObjects )
			{
				exhib.Update( currentDateTime );

				// cleanup exhibiting exhibitions that are aborted
				// note: they are not allowed to be removed from the list we ar eenumerating (ie.
				// m_uidAllocatorExhibitions.RegisteredObjects), so we have to remove them later
				if( exhib.State == CExhibition.EState.ABORTED )
				{
					m_exhibsToRemove.Add( exhib );

					//sync to remote
					exhib.IsDirty = true;
				}

				// sync changed game state to remote
				if( exhib.IsDirty )
				{
					CSerializedExhibition serialized = exhib.Serialize();
					HarborMaster.CGameServiceManager.Instance.SyncData( ESerializedEntityCategory.EXHIBITION, serialized );

					// Clearing the flag after the sync keeps an unchanged exhibition from being
					// sent again on the next frame.
					exhib.IsDirty = false;
				}
			}

			// remove deferred exhibitions
			if( m_exhibsToRemove.Count > 0 )
			{
				foreach( CExhibition exhib in m_exhibsToRemove )
				{
					CDralaviaDebug.Log("Removing Exhibition " + exhib);
					// The removed event fires after FreeUID, so the spawner's OnExhibitionRemoved
					// can register replacement exhibitions here, outside the enumeration of
					// RegisteredObjects.
					m_uidAllocatorExhibitions.FreeUID( exhib );

					//propagate event
					if( DelegateExhibitionRemoved != null && DelegateExhibitionRemoved.Valid )
					{
						DelegateExhibitionRemoved.Invoke(exhib);
					}
				}

				m_exhibsToRemove.Clear();
			}

			// serialize exhibition links
			foreach( CExhibitionLink exhibLink in m_uidAllocatorExhibitionLinks.RegisteredObjects )
			{
				//mark for removal
				if( exhibLink.State == CExhibitionLink.EState.CLAIMED )
				{
					// note: they are not allowed to be removed from the list we are enumerating, so we have to remove them later
					m_exhibLinksToRemove.Add( exhibLink );

					//sync to remote
					exhibLink.IsDirty = true;
				}

				// sync changed game state to remote
				if( exhibLink.IsDirty )
				{
					// Links are only serialized here and never updated; a claimed link is synced
					// once more with its final state and then freed below.
					CSerializedExhibitionLink serialized = exhibLink.Serialize();
					HarborMaster.CGameServiceManager.Instance.SyncData( ESerializedEntityCategory.EXHIBITION_LINK, serialized );

					exhibLink.IsDirty = false;
				}
			}

			// remove deferred exhibition links
			if( m_exhibLinksToRemove.Count > 0 )
			{
				foreach( CExhibitionLink exhibLink in m_exhibLinksToRemove )
				{
					CDralaviaDebug.Log("Removing ExhibitionLink " + exhibLink);
					// Links have no removal event; freeing the id is the whole removal.
					m_uidAllocatorExhibitionLinks.FreeUID( exhibLink );
				}

				m_exhibLinksToRemove.Clear();
			}

			// The spawner runs after the removals, so its time-limited cap counts the current set.
			m_ExhibitionSpawner.Update();
		}

		public override CSerializedEntityListContainer Serialize()
		{
			return( base.Serialize() );
		}

		public override void OnDeSerialize( CSerializedEntityListContainer _container )
		{
			base.OnDeSerialize(_container);

			//restore exhbitions
			CSerializedEntityList serializedEntityList = _container.GetEntityListOrNull(ESerializedEntityCategory.EXHIBITION);
			// A missing category means nothing was saved for it, and that part of the load is
			// skipped.
			if( serializedEntityList != null )
			{
				for( int i = 0; i < serializedEntityList.Count; ++i )
				{
					CSerializedExhibition entry = (CSerializedExhibition)serializedEntityList[i];

					CExhibition exhib = new CExhibition();

					try
					{
						exhib.DeSerialize( entry );
						// Passing false keeps the saved state: there is no Start and no dirty
						// flag, but listeners still get the added event. A failing entry is logged
						// and dropped while the rest keep loading.
						AddExhibition( exhib, _isNew:false );
					}
					catch( Exception e )
					{
						CDralaviaDebug.LogError("Failed deserializing Exhibition: " + e);
					}
				}
			}

			//restore exhbitionLinks
			serializedEntityList = _container.GetEntityListOrNull(ESerializedEntityCategory.EXHIBITION_LINK);
			if( serializedEntityList != null )
			{
				for( int i = 0; i < serializedEntityList.Count; ++i )
				{
					CSerializedExhibitionLink entry = (CSerializedExhibitionLink)serializedEntityList[i];

					CExhibitionLink exhibLink = new CExhibitionLink();

					try
					{
						exhibLink.DeSerialize( entry );
						AddExhibitionLink( exhibLink );
					}
					catch( Exception e )
					{
						// A failing link is never registered; only the raw entry is sent back,
						// with its destroyed flag set.
						CDralaviaDebug.LogError("Failed deserializing ExhibitionLink [" + entry.uid + "]: " + e);

						//mark the item as destroyed so we re-fix it next login.
						entry.destroyed = true;
						HarborMaster.CGameServiceManager.Instance.SyncData( ESerializedEntityCategory.EXHIBITION_LINK, entry );
					}
				}
			}

			//do post deserialize
			foreach ( CExhibitionLink exhibLink in ActiveExhibitionLinksList )
			{
				try
				{
					// This runs in its own pass, so every link that loaded is registered before
					// any PostDeserialize call.
					exhibLink.PostDeserialize();
				}
				catch( Exception e )
				{
					CDralaviaDebug.LogError("Failed PostDeserialize of ExhibitionLink [" + exhibLink.uid + "]: " + e);

					//mark the item as claimed so it gets removed on the next update.
					exhibLink.State = CExhibitionLink.EState.CLAIMED;
				}
			}
		}

		/// <summary>
		/// Only relays the event data to listeners; no link or exhibition is changed here.
		/// </summary>
		public void NotifyExhibitionClaimed( CExhibitionClaimedEventData _eventData )
		{
			if( DelegateExhibitionClaimed != null && DelegateExhibitionClaimed.Valid )
			{
				DelegateExhibitionClaimed.Invoke(_eventData);
			}
		}

		public void NotifyExhibitionStateChanged( CExhibition _exhib, CExhibition.EState _newState )
		{
			if( DelegateExhibitionStateChanged != null && DelegateExhibitionStateChanged.Valid )
			{
				DelegateExhibitionStateChanged.Invoke(_exhib, _newState);
			}
		}
	}
}
