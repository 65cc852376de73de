/*
 * Keeps the achievement definitions read from the registry XML, plus a map from each prefab name's
 * checksum to that name. That checksum is the id that keys achievements everywhere else, and
 * adding a definition whose checksum is already taken throws. CAchievementManager loads the
 * registry during Init and calls CreateRegisteredAchievements when it deserializes. UpdateRegistry
 * reconciles the definitions with a given list of names and writes the file back under
 * Application.dataPath.
 */
using Dralavia.Xml;
using System.Collections.Generic;
using UnityEngine;

namespace HarborMaster
{
    //============================================================
    /// <summary>
    /// Registry of Achievements. This Global info class defines, which achievements are active
    /// and what they do (by default).
    /// </summary>
    //============================================================
    public class CAchievementRegistry
	{
		public const string AchievementResourceRegistryPath = "Data/AchievementsRegistry.xml";
		public const string AchievementAssetRegistryPath = "/Data/Resources/Data/AchievementsRegistry.xml";
        public const string AchievementDirResourcePathPrefix = "Data/Achievements/";
        public const string AchievementDirAssetPathPrefix = "/Data/Resources/Data/Achievements/";
        public const string AchievementAssetPathPrefix = "/Data/Resources/Data/Achievements/";

        /// <summary>
        /// Filled alongside m_Infos by AddAchievementInfo. Entries that UpdateRegistry removes from
        /// m_Infos stay in this map.
        /// </summary>
        private Dictionary<int, string> m_AchievementHashes = new Dictionary<int, string>();
		private List<CAchievementInfo> m_Infos = new List<CAchievementInfo>();

		/// <summary>
		/// Created in the static initializer, so Instance is never null, unlike the manager's
		/// Instance.
		/// </summary>
		private static CAchievementRegistry m_Instance = new CAchievementRegistry();

		public List <CAchievementInfo> AchievementInfos { get { return m_Infos; } }
		public static CAchievementRegistry Instance
		{
			get { return m_Instance; }
		}

		//==========================================================
		/// <summary>
		/// Loads the achievement registry.
		/// </summary>
		//==========================================================
		public void LoadAchievementRegistry()
		{
			// Uses the same path constant that WriteRegistry saves to.
			var document = XmlHelper.LoadXml( AchievementAssetRegistryPath );
			var rootElement = document.DocumentElement;

			// Clearing both collections makes a reload replace the earlier definitions. Without
			// it, every name would collide with its own checksum and throw.
			m_AchievementHashes.Clear();
			m_Infos.Clear();
			// sortIndex records file order: the first child gets 0, the third gets 2.
			int sortIndex = 0;
			foreach( XmlNode _childNode in rootElement.ChildNodes )
			{
				var _info = new CAchievementInfo( _childNode );
				_info.sortIndex = sortIndex;
				sortIndex++;
				AddAchievementInfo( _info );
			}
		}

		//============================================================
		//============================================================
		private void AddAchievementInfo( CAchievementInfo _info )
		{
			// The id depends only on the prefab name, so renaming an achievement changes its id.
			int hash = CChecksumCalculator.Instance.ComputeChecksum( _info.PrefabName );
			if( !m_AchievementHashes.ContainsKey( hash ))
            {
				m_AchievementHashes.Add( hash, _info.PrefabName );
            }
			else
			{
				// The throw happens before the list is touched, so on a collision neither
				// collection gains the new entry. A name that appears twice collides the same way.
				throw new GameConfigException( "Achievement of name: '" + _info.PrefabName + "' and Achievement of name '" + m_AchievementHashes[hash] + "' produces the same hash ('" + hash + "')! RENAME of one Achievement is needed!" );
			}

			m_Infos.Add( _info );
		}

		//==========================================================
		//==========================================================
		public bool ContainsAchievement( string achievementName )
		{
			foreach( var _info in m_Infos )
			{
				if( _info.PrefabName == achievementName )
				{
					return true;
				}
			}
			return false;
		}

		//==========================================================
		//==========================================================
		public void CreateRegisteredAchievements()
		{
			// Each enabled info is created through the manager, so the manager must exist.
			// Disabled infos are skipped and never become active achievements.
			if( CAchievementManager.Instance == null )
			{
				throw new GameLogicException( "Trying to create registered achievement when there is no Achievement Manager!" );
			}
			foreach( var _info in m_Infos )
			{
				if( _info.Enabled )
				{
					// Throws if the prefab name was not mapped from the preloaded scene.
					CAchievementManager.Instance.CreateAndAddAchievement( _info.PrefabName );
				}
			}
		}

		//==========================================================
		/// <summary>
		/// Add an achievement to be registered. If an Achievement definition was already present,
		/// the existing achievement info is kept.
		/// </summary>
		/// <param name="achievementName">The achievement to be added</param>
		//==========================================================
		public void RegisterAchievement( string achievementName, bool enabled )
		{
			// Existing names are left unchanged, so enabled and alvarioId from the file win over
			// the arguments.
			if( !ContainsAchievement( achievementName ) )
			{
				// New infos keep alvarioId -1 and sortIndex 0, because only
				// LoadAchievementRegistry assigns sortIndex.
				CAchievementInfo info = new CAchievementInfo( achievementName, enabled );
				AddAchievementInfo( info );
			}
        }

		//==========================================================
		/// <summary>
		/// Write Registry to File
		/// </summary>
		//==========================================================
		public void WriteRegistry()
		{
			XmlElement rootElement = new XmlElement( null );
			rootElement.Name = "achievementRegistry";
			rootElement.InnerText = string.Empty;

			XmlDocument document = new XmlDocument( rootElement );

			foreach( var _info in m_Infos )
			{
				_info.Serialize( rootElement );
			}

			// Saves under Application.dataPath using the same relative path that loading uses.
			document.Save( Application.dataPath + AchievementAssetRegistryPath );
		}

		//==========================================================
		/// <summary> Updates the Registry to current states </summary>
		/// <param name="achievementNames">Achievements preloaded from 'Preloaded_Achievements' scene</param>
		//==========================================================
		public void UpdateRegistry( string[] achievementNames )
		{
			// Reloads from the file first, so in-memory changes that were never written are
			// dropped before reconciling.
			LoadAchievementRegistry();
			// Add all achievements
			foreach( var achievement in achievementNames )
			{
				if( !ContainsAchievement( achievement ) )
				{
					RegisterAchievement( achievement, true );
				}
			}

			// Example: the file holds A and B and the names are B and C. C is added, A is removed,
			// and the written file lists B then C. A's checksum stays in the map.
			var _foundList = new List<string>( achievementNames );
			var _remove = new List<CAchievementInfo>();
			// Removed all, which are registered but not in the Preloaded achievements
			foreach( var _info in m_Infos )
			{
				if( !_foundList.Contains( _info.PrefabName ) )
				{
					_remove.Add( _info );
				}
			}
			// Removal runs after the scan, because removing from m_Infos inside its foreach would
			// throw InvalidOperationException.
			while( _remove.Count > 0 )
			{
				m_Infos.Remove( _remove[_remove.Count - 1] );
				_remove.RemoveAt( _remove.Count - 1 );
			}

			WriteRegistry();
		}

		//==========================================================
		//==========================================================
		public string[] GetAchievementNames()
		{
			// Built from the map, so the order follows the dictionary rather than sortIndex, and
			// it includes every name added since the last load.
			string[] names = new string[m_AchievementHashes.Count];
			m_AchievementHashes.Values.CopyTo( names, 0 );

			return names;
		}

		//==========================================================
		//==========================================================
		public IEnumerable<int> GetAllAchievementIds()
		{
			return m_AchievementHashes.Keys;
		}

		//==========================================================
		//==========================================================
		public string GetAchievementName( int hash )
		{
			// An unknown id throws instead of returning null.
			if( !m_AchievementHashes.ContainsKey( hash ) )
			{
				throw new GameConfigException( "An achievement with hash value" + hash + " was not registered!" );
			}
			return m_AchievementHashes[hash];
		}

		//==========================================================
		//==========================================================
		public int GetAchievementAlvarioId( int hash )
		{
			var achievementName = GetAchievementName( hash );
			foreach( var _info in m_Infos )
			{
				if( _info.PrefabName == achievementName )
				{
					return _info.AlvarioId;
				}
			}
			// Reached when the name is still in the map but no longer in m_Infos, for example
			// after UpdateRegistry; -1 matches the non-portal default.
			return -1;
		}

		//==========================================================
		/// <summary>
		/// Gets the achievement info.
		/// </summary>
		/// <param name="name">The prefab name of the achievement</param>
		//==========================================================
		public CAchievementInfo GetAchievementInfo( string name )
		{
			foreach( var _info in m_Infos )
			{
				if( _info.PrefabName == name )
				{
					return _info;
				}
			}
			// Asserts and then returns null for an unknown name.
			CDralaviaDebug.Assert( false, "AchievementInfo for " + name + " not found. Not added to _AchievementsRegistry prefab?" );
			return null;
		}

		//==========================================================
		//==========================================================
		public int GetAchievementId( string name )
		{
			// Reverse lookup by a linear scan over the map. An unknown name throws
			// GameConfigException instead of returning a sentinel id.
			foreach( var _idHashPair in m_AchievementHashes )
			{
				if( _idHashPair.Value == name )
				{
					return _idHashPair.Key;
				}
			}
			throw new GameConfigException( "Could not get id for Achievement name '" + name + "'!" );
		}
	}
}
