/*
 * Owns the running achievements and drives them each frame. Init loads the registry and starts an
 * additive load of the Preloaded_Achievements scene. Once OnUpdateManager sees that load finish,
 * it maps each registered prefab name to its scene object, hides the root's children and calls the
 * init callback. Achievements are made from those scene objects and keyed by the id the registry
 * computes from their name. After that, every update syncs dirty achievements to the game service
 * and raises OnAchievementCompleted for newly finished ones. Deserializing rebuilds the whole set
 * from the registry before it applies saved state.
 */
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;

namespace HarborMaster
{
    //============================================================
    /// <summary> Manages all achievements and displays them </summary>
    //============================================================
    public class CAchievementManager : CSerializableManagerBase
	{
		/// <summary>
		/// Set in OnAddManager and cleared in OnRemoveManager, so it is null outside that span;
		/// CAchievementRegistry.CreateRegisteredAchievements throws in that case.
		/// </summary>
		private static CAchievementManager s_Instance;
		public static CAchievementManager Instance { get { return s_Instance; } }

        /// <summary>
        /// Raised from OnUpdateManager in the update where an achievement's IsDone changes from
        /// false to true.
        /// </summary>
        public CDralaviaGenericDelegate<Action<CAchievement>> OnAchievementCompleted;
        /// <summary>
        /// Raised only through NotifyAchievementClaimed; callers decide when a claim happens.
        /// </summary>
        public CDralaviaGenericDelegate<Action<CAchievement>> OnAchievementClaimed;

		/// <summary>
		/// Non-null while the preloaded scene is loading. OnUpdateManager polls it and resets it to
		/// null before registering, so registration runs once per Init.
		/// </summary>
		private AsyncOperation m_LoadSceneAsyncOp = null;

		/// <summary>
		/// Maps a prefab name to its scene object. RegisterPreloadedAchievementObjects fills it and
		/// GetPreloadedAchievementObject reads it.
		/// </summary>
		private Dictionary<string, GameObject> m_PreloadedAchievements = new Dictionary<string, GameObject>();		
		private static string m_PreloadedAchievementsGameObjectRootName = "Achievements";
		private GameObject m_PreloadedAchievementsRoot = null;

		/// <summary>
		/// Keyed by the achievement's uid, which is the registry checksum of its prefab name.
		/// </summary>
		private Dictionary<int, CAchievement> m_ActiveAchievements = new Dictionary<int, CAchievement>();
		/// <summary>
		/// Kept so that achievements added later get the same active state that
		/// SetAchievementUpdatesEnabled last applied.
		/// </summary>
		private bool m_AchievementsEnabled = true;
		/// <summary>
		/// Called by RegisterPreloadedAchievementObjects once the scene objects are mapped.
		/// </summary>
		private Action m_OnInitCompleteCallback = null;

		//==========================================================
		//==========================================================
		protected override void OnAddManager()
		{
			base.OnAddManager();
			s_Instance = this;
		}

		//==========================================================
		//==========================================================
		public AsyncOperation Init( Action _onInitCompleteCallback )
		{
			m_OnInitCompleteCallback = _onInitCompleteCallback;

			// Register all Achievement infos
			CDralaviaStopWatch.Start( "HFSTOP:CAchievementRegistry.Instance.LoadAchievementRegistry" );
			// The registry has to be loaded before the scene finishes, because registration looks
			// up every registry entry by its prefab name.
			CAchievementRegistry.Instance.LoadAchievementRegistry();
			CDralaviaStopWatch.Stop( "HFSTOP:CAchievementRegistry.Instance.LoadAchievementRegistry" );

			CDralaviaDebug.Log( "Begin Preloading Achievement Scene" );
			// Loaded additively so the current scenes stay loaded; the caller can watch the
			// returned operation, for example with CAsyncLoadProgressObserver.
			m_LoadSceneAsyncOp = SceneManager.LoadSceneAsync( "Preloaded_Achievements", LoadSceneMode.Additive );
			return m_LoadSceneAsyncOp;
		}

		//==========================================================
		//==========================================================
		private void RegisterPreloadedAchievementObjects()
		{
			m_PreloadedAchievementsRoot = GameObject.Find( m_PreloadedAchievementsGameObjectRootName );
			CDralaviaDebug.Assert( m_PreloadedAchievementsRoot != null, "Preloaded Achievements Root GameObject is missing: " + m_PreloadedAchievementsGameObjectRootName );

			foreach( var info in CAchievementRegistry.Instance.AchievementInfos )
			{
				// GameObject.Find only finds active objects, so each achievement object must be
				// active when the scene loads. A missing one throws, and registration stops before
				// the init callback runs.
				GameObject achievement = GameObject.Find( info.PrefabName );
				if( achievement == null )
					throw new GameConfigException( "Achievement must be added to Preloaded_Achievements Scene: " + info.PrefabName );

				m_PreloadedAchievements[info.PrefabName] = achievement;
			}

			// Deactivates every child of the root, so no achievement runs until AddAchievement
			// activates it again.
			foreach( Transform child in m_PreloadedAchievementsRoot.transform )
			{
				child.gameObject.SetActive( false );
			}
			
			// Called without a null check, so Init needs a non-null callback.
			m_OnInitCompleteCallback();
		}

		//==========================================================
		//==========================================================
		public GameObject GetPreloadedAchievementObject( string _prefabName )
		{
			// Throws KeyNotFoundException for a name that registration did not map, which includes
			// every name before the scene load has finished.
			return m_PreloadedAchievements[_prefabName];
		}

		//==========================================================
		/// <summary>
		/// Create & Add an achievement by its name. </summary>
		/// <param name="achievementName">Achievement name</param>
		//==========================================================
		public CAchievement CreateAndAddAchievement( string achievementName )
		{
			// Nothing is instantiated: the preloaded scene object itself becomes the achievement,
			// so each name has one achievement object.
			GameObject achievementGameObject = GetPreloadedAchievementObject( achievementName );
			var newAchievement = CreateAchievement( achievementGameObject );
            AddAchievement(newAchievement);
			return newAchievement;
		}

		//==========================================================
		/// <summary> Add a new achievement </summary>
		/// <param name="achievement">The achievement instance</param>
		//==========================================================
		public void AddAchievement( CAchievement achievement )
		{
			if( achievement == null )
			{
				CDralaviaDebug.LogError( "Trying to add null achievement!" );
				return;
			}

			// A duplicate uid is logged and ignored. The earlier instance stays and
			// OnAchievementAdded is not called again.
			if( !m_ActiveAchievements.ContainsKey( achievement.uid ) )
			{
				m_ActiveAchievements.Add( achievement.uid, achievement );
				// Follows the current updates setting, so an achievement added while updates are
				// off stays inactive.
				achievement.gameObject.SetActive( m_AchievementsEnabled );
                achievement.OnAchievementAdded();
			}
			else
			{
				CDralaviaDebug.LogError( "Trying to add already existing achievement with UID: " + achievement.uid + ", ignoring...." );
			}
		}

		//==========================================================
		//==========================================================
		public CAchievement CreateAchievement( GameObject achievementObj )
		{
			// Throws GameConfigException if the object's name is not in the registry, so the info
			// lookup below is reached only for registered names.
			int hash = CAchievementRegistry.Instance.GetAchievementId( achievementObj.name );
			var achievement = achievementObj.GetComponent<CAchievement>();
			achievement.AchievementName = achievementObj.name;
			achievement.uid = hash;
			achievement.achievementInfo = CAchievementRegistry.Instance.GetAchievementInfo( achievementObj.name );

			return achievement;
		}

		//==========================================================
		/// <summary> Remove achievements and destroy it </summary>
		/// <param name="achievement">Achievement to remove</param>
		//==========================================================
		public void RemoveAndDestroyAchievement( CAchievement achievement )
		{
			if( m_ActiveAchievements.ContainsKey( achievement.uid ) )
			{
				m_ActiveAchievements.Remove( achievement.uid );
			}

			// The object is only deactivated, not destroyed, so CreateAndAddAchievement can later
			// hand out the same preloaded object again.
			achievement.gameObject.SetActive( false );
		}

		//==========================================================
		/// <summary>
		/// Enable or disable achievements updates (enabled by default).
		/// </summary>
		/// <param name="enabled">Indicates if the achievement updates are enabled or not.</param>
		//==========================================================
		public void SetAchievementUpdatesEnabled( bool enabled )
		{
			m_AchievementsEnabled = enabled; 
			foreach( var achievement in m_ActiveAchievements.Values )
			{
				achievement.gameObject.SetActive( enabled );
			}
		}

		//==========================================================
		//==========================================================
		protected override void OnUpdateManager( float aTimeElapsed )
		{
			base.OnUpdateManager( aTimeElapsed );

			// The load check comes before the enabled flag, so registration happens even while
			// updates are disabled. The frame that registers skips achievement updates.
			if( m_LoadSceneAsyncOp != null && m_LoadSceneAsyncOp.isDone)
			{
				m_LoadSceneAsyncOp = null;
				RegisterPreloadedAchievementObjects();
				return;
			}
			else if( !m_AchievementsEnabled )
			{
				return;
			}

			// Update all achievements
            foreach (var achievement in m_ActiveAchievements)
            {
                // IsDone is read before OnUpdate so that a completion is reported only in the
                // update where it flips.
                bool wasDone = achievement.Value.IsDone;
                achievement.Value.OnUpdate();

                // The sync runs for every dirty achievement, whether or not it has just completed,
                // and before the completion check.
                if (achievement.Value.IsDirty)
                {
                    CSerializedAchievement _data = achievement.Value.Serialize();
                    CGameServiceManager.Instance.SyncData(ESerializedEntityCategory.ACHIEVEMENT, _data);
                }

                // achievement completed
                if (wasDone == false && achievement.Value.IsDone)
                {
					CMainGUI.Instance.SetNewAchievementIcon( true );

					// The event is invoked only when IsValid accepts the delegate. The
					// new-achievement icon above is set in any case.
					if( CDralaviaGenericDelegate<Action<CAchievement>>.IsValid( OnAchievementCompleted ) )
					{
						OnAchievementCompleted.Invoke( achievement.Value );
					}
				}
			}
		}

        //==========================================================
        //==========================================================
        public void NotifyAchievementClaimed( CAchievement achievement )
        {
            if (CDralaviaGenericDelegate<Action<CAchievement>>.IsValid( OnAchievementClaimed ))
            {
                OnAchievementClaimed.Invoke( achievement );
            }
        }

		//==========================================================
		/// <summary><c>Read-only!</c> Get a list with all active achievements</summary>
		//==========================================================
		public Dictionary<int, CAchievement> ActiveAchievements { get { return m_ActiveAchievements; } }
		/// <summary>
		/// This is the dictionary's live value collection, so later adds and removals show up in
		/// it.
		/// </summary>
		public Dictionary<int, CAchievement>.ValueCollection ActiveAchievementsList { get { return m_ActiveAchievements.Values; } }

		//==========================================================
		//==========================================================
		protected override void OnRemoveManager()
		{
			base.OnRemoveManager();
			s_Instance = null;
		}
		
		//==========================================================
		//==========================================================
		public CAchievement GetAchievement( string name )
		{
			// Throws GameConfigException for a name the registry does not know. A registered name
			// that is not active returns null.
			int uid = CAchievementRegistry.Instance.GetAchievementId( name );
			CAchievement achievement = null;
			m_ActiveAchievements.TryGetValue( uid, out achievement );

			return achievement	;
		}

		//==========================================================
		//==========================================================
		public CAchievement GetAchievement( int uid )
		{
			// Throws GameConfigException for an unregistered uid; otherwise it maps the uid back
			// to its name and looks the name up.
			string name = CAchievementRegistry.Instance.GetAchievementName( uid );
			return GetAchievement( name );
		}

		//==========================================================
		//==========================================================
		public void Clear()
		{
			// Uses the root found during registration, so Clear needs the scene load to have
			// finished.
			foreach( Transform child in m_PreloadedAchievementsRoot.transform )
			{
				child.gameObject.SetActive( false );
			}

			// Only empties the dictionary. The preloaded objects stay mapped and can be added
			// again.
			m_ActiveAchievements.Clear();
		}
		

        //==========================================================
        //==========================================================
        public override CSerializedEntityListContainer Serialize()
        {
            // create container
            CSerializedEntityListContainer _container = new CSerializedEntityListContainer();

            foreach (KeyValuePair<int, CAchievement> entry in ActiveAchievements)
            {
                CAchievement _achievement = entry.Value;
                CSerializedAchievement _data = _achievement.Serialize();
                _container.AddEntity(ESerializedEntityCategory.ACHIEVEMENT, _data);
            }

            return _container;
        }

        //==========================================================
        //==========================================================
        public override void OnDeSerialize(CSerializedEntityListContainer _container)
        {
			// Clearing and then recreating every enabled registered achievement means that
			// achievements missing from the save still exist, just without saved data.
			Clear();

			CAchievementRegistry.Instance.CreateRegisteredAchievements();

            CSerializedEntityList _list = _container.GetEntityListOrNull(ESerializedEntityCategory.ACHIEVEMENT);

            if (_list != null)
            {
                for (int i = 0; i < _list.Count; ++i)
                {
                    CSerializedAchievement _data = (CSerializedAchievement)_list[i];
					CAchievement _achievement = null;
					try
					{
						// A uid that is missing from the registry throws here and the entry is
						// skipped. A registered but inactive achievement, such as a disabled one,
						// returns null instead; DeSerialize then throws and the null check below
						// skips recovery.
						_achievement = GetAchievement( _data.uid );
					}
					catch( Exception e )
					{
						CDralaviaDebug.LogError( "Failed getting achievement " + _data.uid + ": " + e.ToString() );
						continue;
					}

					try
					{
						_achievement.DeSerialize( _data );
					}
					catch( Exception e )
					{
						CDralaviaDebug.LogError( "Failed deserializing achievement " + _data.uid + ": " + e.ToString() );
						// Recovery removes the achievement and adds it again under the same name.
						// Because the same preloaded object is reused, the result is the same
						// component, and its node container is set dirty.
						if( _achievement != null )
						{
							var achievementName = _achievement.AchievementName;
							RemoveAndDestroyAchievement( _achievement );

							// Create a new copy of it
							var newAchievement = CreateAndAddAchievement( achievementName );
							newAchievement.NodeContainer.SetDirty();
						}
					}
                }
            }
        }
    } // class CAchievementManager
}
