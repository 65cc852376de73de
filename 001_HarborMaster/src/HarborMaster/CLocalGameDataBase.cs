/*
 * Keeps the local game's save data as one container of serialized entity lists, stored as a JSON
 * string in PlayerPrefs next to a version key. Init loads the saved data, which must carry the
 * required version, or else takes default data set 0 or an editor-configured set. It then collects
 * numbered default sets from 1 upward as dummy games until one comes back empty. SyncData merges
 * incoming JSON entity arrays into the matching category list by unique id and marks the data
 * dirty; Update writes it back while enabled, and ClearDB deletes both keys and disables further
 * writes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Dralavia.Logging;


namespace HarborMaster
{
    public class CLocalGameDataBase
    {
        /// <summary>
        /// The live save data. LoadDB fills it in place, while Init replaces it with a fresh
        /// default container when no save exists.
        /// </summary>
        public CSerializedEntityListContainer game = new CSerializedEntityListContainer();
        /// <summary>
        /// Holds default data sets from index 1 upward; set 0 is never included here.
        /// </summary>
        public List<CSerializedEntityListContainer> dummyGamesForVisit = new List<CSerializedEntityListContainer>();
        /// <summary>
        /// Only blocks saving in Update; SyncData still merges changes into the in-memory data
        /// while this is false.
        /// </summary>
        public bool enabled = true;

        private static string s_LocalSaveGameStorage;
		/// <summary>
		/// Written with every save and compared by exact string equality on load.
		/// </summary>
		private static string SaveGameRequiredVersion = "1.6";
		/// <summary>
		/// Set by SyncData and SyncEntityDBList, and cleared only after Update has saved.
		/// </summary>
		private bool m_bDirty = false; 
      
        
        public static void TriggerSaveGameNow()
        {
           
        }


        public void Init()
        {
            // LoadDB throws when a save exists under a different or missing version, so Init does
            // not reach the defaults in that case.
            bool bLoad = LoadDB();
            
            if (!bLoad)
            {
                CDralaviaDebug.LogInfo("No local game database found. Loading default data.");
                int defaultDataSet = 0;
                // Outside the editor, data set 0 is always used.
                if(CDralaviaAppInfo.IsInEditor())
                {
                    defaultDataSet = CStaticDataManager.Instance.GetInt("EditorDefaultDataSet");
                }
                CDralaviaDebug.Log( "Loading default data set: " + defaultDataSet );
                game = LoadDefaultData( defaultDataSet );
            }

            // Load dummy games that can be used when debughacking to visit a friend.
            int dataIdx = 1;
            // Stops at the first empty set. For example, if sets 1 and 2 have data and set 3 is
            // empty, two dummy games are stored.
            while(true)
            {
                CSerializedEntityListContainer dummyContainer = LoadDefaultData( dataIdx );
                if( dummyContainer.IsEmpty() )
                {
                    break;
                }
                
                dummyGamesForVisit.Add( dummyContainer );
                ++dataIdx;
            }

            CDralaviaDebug.Log( "Loaded " + dummyGamesForVisit.Count + " dummy games for visiting." );
        }

        /// <summary>
        /// Merges the default containers of the entity, quest, player, home town and street
        /// managers in that order for the given index, skipping any manager whose instance is null.
        /// </summary>
        private CSerializedEntityListContainer LoadDefaultData( int _defaultDataIdx )
        {
            CSerializedEntityListContainer container = new CSerializedEntityListContainer();            
            if(CEntityManager.Instance != null)
            {
                CSerializedEntityListContainer entityContainer = CEntityManager.Instance.GetDefaultDataContainer( _defaultDataIdx );
                container.AddContainer( entityContainer );
            }

            if (CQuestManager.Instance != null)
            {
                CSerializedEntityListContainer questContainer = CQuestManager.Instance.GetDefaultDataContainer( _defaultDataIdx );
                container.AddContainer( questContainer );
            }

            if(CPlayerManager.Instance != null )
            {
                CSerializedEntityListContainer playerContainer = CPlayerManager.Instance.GetDefaultDataContainer( _defaultDataIdx );
                container.AddContainer( playerContainer );
            }

            if(CHomeTownManager.Instance != null )
            {
                CSerializedEntityListContainer homeTownContainer = CHomeTownManager.Instance.GetDefaultDataContainer( _defaultDataIdx );
                container.AddContainer( homeTownContainer );
            }

			if(CStreetManager.Instance != null )
			{
				CSerializedEntityListContainer streetContainer = CStreetManager.Instance.GetDefaultDataContainer( _defaultDataIdx );
				container.AddContainer( streetContainer );
			}

            return container;
        }

        public void SyncData( ESerializedEntityCategory _categ, SimpleJSON.JSONNode _node )
        {
            SyncEntityDBList( _categ, _node );
            m_bDirty = true;
        }

        public void Update()
        {
            if (!enabled)
            {
                return;
            }

            // Saves at most once per call, so several syncs between two updates lead to one write.
            if (m_bDirty)
            {
                SaveDB();
                m_bDirty = false;
            }
        }
        
        public string GetLastSaveDBVer()
        {
            if( PlayerPrefs.HasKey( "localDBVer" ) )
            {
                string ver = PlayerPrefs.GetString( "localDBVer" );
                
                return ver;
            }
            
            // Returned when no version has ever been saved.
            return "unknown";
        }
        
        public string GetLastSavedDB()
        {
            if (PlayerPrefs.HasKey("localDB"))
            {
                string json = PlayerPrefs.GetString("localDB");
                return json;
            }
            // Returned when no save exists.
            return String.Empty;
        }

        private void SaveDB()
        {
            SimpleJSON.JSONNode node = game.ToJSON();
            SaveDB( node );
        }

        /// <summary>
        /// The version key is written together with the data on every save, so a later LoadDB
        /// accepts what is written here.
        /// </summary>
        public void SaveDB( SimpleJSON.JSONNode _node )
        {
            PlayerPrefs.SetString("localDBVer", SaveGameRequiredVersion);
            PlayerPrefs.SetString("localDB", _node.ToString());
        }

        /// <summary>
        /// Three outcomes: a matching version with a save loads it and returns true; a save under a
        /// missing or different version throws; no save at all returns false.
        /// </summary>
        private bool LoadDB()
        {
            bool bLegal = false;
            if (PlayerPrefs.HasKey("localDBVer") && SaveGameRequiredVersion == PlayerPrefs.GetString("localDBVer"))
            {
                bLegal = true;
            }

            if (!bLegal && PlayerPrefs.HasKey("localDB"))
            {
                throw new GameConfigException("<b><color=#FF0000FF>INVALID SAVEGAME VERSION!\n\n" +
                                              "For delete Savegame:\n" +
                                              "\t-> Select \"HorseFarm\" in Menu\n" +
                                              "\t-> Click \"Delete Local Savegame\"\n" +
                                              "\t-> Restart game</color></b>\n\n ");
                
            }

            if (PlayerPrefs.HasKey("localDB"))
            {
                string json = PlayerPrefs.GetString("localDB");
                SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse(json);
                game.FromJSON(node);
                
                return true;
            }

            CDralaviaDebug.Log("No local game database found.");
            return false;
        }

        /// <summary>
        /// Disables saving before deleting the keys, so a pending dirty flag cannot write the data
        /// back on the next Update.
        /// </summary>
        public void ClearDB()
        {
            enabled = false;
            PlayerPrefs.DeleteKey("localDBVer");
            PlayerPrefs.DeleteKey("localDB");

            CDralaviaDebug.LogWarning("Local game database cleared and disabled. Please Restart the game.");
        }

        /// <summary>
        /// For each element of the array it builds an object of the category's type, through the
        /// typed factory or the type's parameterless constructor, and parses it only to read its
        /// unique id and destroyed flag. A destroyed entry is removed, an existing one is updated
        /// in place, and an unknown one is parsed again with the flag true and added.
        /// </summary>
        private void SyncEntityDBList( ESerializedEntityCategory _categ, SimpleJSON.JSONNode _node )
        {
            Type serializedTypeOfCateg = SerializedEntityCategoryAttribute.GetSerializableType( _categ );
            CSerializedEntityList serializedDatabase = game.GetOrCreateEntityList( _categ );

            for (int i = 0; i < _node.Count; ++i) // replaced foreach with for because node is no real C# array
            {
                SimpleJSON.JSONNode unserializedEntityNode = _node[i];
                IJsonSerializable parsedEntityData = null;
                    
                // Types derived from CSerializedEntityTyped also go through the factory, which
                // reads the node to choose the concrete type.
                if (serializedTypeOfCateg == typeof(CSerializedEntityTyped) || serializedTypeOfCateg.IsSubclassOf(typeof(CSerializedEntityTyped)))
                {
                    parsedEntityData = CSerializedEntityTyped.CreateTypedObject(_node[i]); 
                }
                else
                {
                    parsedEntityData = (IJsonSerializable)Activator.CreateInstance( serializedTypeOfCateg );
                }

                parsedEntityData.FromJSON( unserializedEntityNode, false );
                int parsedUniqueId = parsedEntityData.uniqueId;
                
                // Deletion uses only the parsed id; an id that is not stored has nothing to
                // remove.
                if( parsedEntityData.destroyed )
                {
                    CDralaviaDebug.Log("DB: Deleting " + serializedTypeOfCateg + ":" + parsedUniqueId );
                    serializedDatabase.RemoveByUID( parsedUniqueId );
                }
                else					
                {
                    IJsonSerializable serializedEntityData = serializedDatabase.GetByUID( parsedUniqueId );
                    
                    if (serializedEntityData != null)
                    {
                        CDralaviaDebug.Log("DB: Updating " + serializedTypeOfCateg + ":" + parsedUniqueId );
                        // Updates reuse the stored object and parse with the same false flag as
                        // the probe; only inserts parse with true.
                        serializedEntityData.FromJSON( unserializedEntityNode, false );
                    }
                    else
                    {
                        CDralaviaDebug.Log("DB: Inserting " + serializedTypeOfCateg + ":" + parsedUniqueId );
                        IJsonSerializable insertedEntityData = null;
                        if (serializedTypeOfCateg == typeof(CSerializedEntityTyped) || serializedTypeOfCateg.IsSubclassOf(typeof(CSerializedEntityTyped)))
                        {
                            insertedEntityData = CSerializedEntityTyped.CreateTypedObject(_node[i]); 
                        }
                        else
                        {
                            insertedEntityData = (IJsonSerializable)Activator.CreateInstance( serializedTypeOfCateg );
                        }
                        insertedEntityData.FromJSON( unserializedEntityNode, true );
                        serializedDatabase.Add( insertedEntityData );
                    }
                }
                
                
            }
            // Marked dirty even when the array was empty.
            m_bDirty = true;
        }
            
    }

    
}
