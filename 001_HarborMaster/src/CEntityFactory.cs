/*
 * Singleton manager that maps type ids to CFactoryItem subclasses and builds entities and their
 * Unity visuals. On construction it scans every loaded assembly and registers each CFactoryItem
 * subclass under a checksum of its full type name. OnAddManager publishes the instance and
 * OnRemoveManager clears it, so Instance is null outside that window. CreateEntity picks the class
 * from a description's class id, instantiates it by reflection and fills it from the description.
 * The spawn helpers then create the visual, place it and hand the entity to the entity manager.
 * Building visuals come from the preloader, which this manager's update ticks.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;
using UnityEngine.SceneManagement;

public class CEntityFactory : CDralaviaManagerBase
{
	public static readonly string	m_BuildingsPrefix							= "Buildings/";
	public static readonly string	m_CharacterPrefix							= String.Empty;
	public static readonly string	m_BasePrefix								= "Misc/";
	private static CEntityFactory 	m_Instance									= null;
	private Dictionary<int, Type> 	m_RegisteredClasses							= null;
	private CEntityFactoryPreloader m_preloader									= new CEntityFactoryPreloader();
	private CCharacterWishManager	m_CharacterWishManager						= new CCharacterWishManager();


	public CEntityFactory()
	{
		m_RegisteredClasses = new Dictionary<int, Type>(8);
		IterateExecutingAssembly();
	}

	public static CEntityFactory Instance
	{
		get
		{
			return m_Instance;
		}
	}

	public CEntityFactoryPreloader Preloader
	{
		get
		{
			return m_preloader;
		}
	}

	public CCharacterWishManager CharacterWishManager
	{
		get
		{
			return m_CharacterWishManager;
		}
	}
	public Dictionary<int, Type> RegisteredClasses
	{
		get
		{
			return m_RegisteredClasses;
		}
	}
	
	protected override void OnAddManager()
	{
		m_Instance = this;
		base.OnAddManager();
	}

	protected override void OnUpdateManager(float aTimeElapsed)
	{
		base.OnUpdateManager(aTimeElapsed);
		m_preloader.Update();
	}

	protected override void OnRemoveManager()
	{
		m_Instance = null;
		base.OnRemoveManager();
	}

	private void IterateExecutingAssembly()
	{
		Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
		foreach ( Assembly assembly in assemblies)
		{
			Type[] types;
			try
			{
				types = assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				// When some types fail to load, e.Types holds null entries for them; these are
				// skipped and the rest are still registered.
				types = e.Types;
			}
			foreach (Type type in types)
			{
				// IsSubclassOf excludes CFactoryItem itself. Abstract subclasses are registered
				// too.
				if (type != null && type.IsSubclassOf(typeof(CFactoryItem)) == true)
				{
					Register(type);
				}
			}
		}
	}

	public void Register(Type _Type)
	{
		int id = CEntityFactory.GetTypeId( _Type );
		
		// Two types whose full names produce the same checksum throw GameConfigException, which
		// aborts the constructor.
		if (m_RegisteredClasses.ContainsKey(id) == true)
		{
			throw new GameConfigException("Factory already contains a entry for id: "+id);
		}

		m_RegisteredClasses[id] = _Type;
	}

	public bool IsTypeRegistered(int _TypeId)
	{
		return m_RegisteredClasses.ContainsKey(_TypeId);
	}

	public Type GetRegisteredType(int _TypeId)
	{
		if ( IsTypeRegistered(_TypeId) )
		{
			return m_RegisteredClasses[_TypeId];
		}
		return null;
	}

	public Type GetRegisteredType(string _Name)
	{
		// This is a linear search on the short Type.Name, not the full name. If two namespaces
		// share a name, whichever entry enumerates first is returned.
		foreach ( KeyValuePair<int, Type> kvPair in m_RegisteredClasses )
		{
			if ( kvPair.Value.Name == _Name )
			{
				return kvPair.Value;
			}
		}
		return null;
	}

	public string DebugPrintType(int _TypeId)
	{
		Type type = GetRegisteredType(_TypeId);
		if ( type != null )
		{
			return type.ToString() + " (" + _TypeId + ")";
		}
		return "unknown type (" + _TypeId + ")";
	}

	public CFactoryItem CreateFactoryItem(int _TypeId)
	{
		Type type;
		if (m_RegisteredClasses.TryGetValue(_TypeId, out type) == true)
		{
			// Activator needs a public parameterless constructor. Stamping typeId lets
			// GetRegisteredType(typeId) map the item back to its class.
			CFactoryItem itemInstance = (CFactoryItem)Activator.CreateInstance(type);
			itemInstance.typeId = _TypeId;
			return itemInstance;
		}
		else
		{
			throw new GameConfigException("Could not create Entity of type: "+_TypeId+" no such type known!");
		}
	}

	public CEntity CreateEntity(CEntityDescriptionContainer _Container)
	{
		if (_Container.Description != null)
		{
			CEntity entity = (CEntity)CreateFactoryItem(_Container.Description.m_ClassId);
			// The foreign-game flag is set before FromDescription so description loading already
			// sees it.
			if (CEntityManager.Instance.isForeignGameLoaded)
			{
				entity.m_IsResidingInForeignGame = true;
			}
			entity.FromDescription(_Container);

			return entity;
		}
		else
		{
			throw new GameConfigException("Failed creating entity: An entity description with id "+_Container.Id+" was not found.");
		}
	}

	public static int GetTypeId( Type _Type )
	{
		return CChecksumCalculator.Instance.ComputeChecksum(_Type.FullName);
	}

	public static int GetTypeId( string _TypeName )
	{
		return CChecksumCalculator.Instance.ComputeChecksum(_TypeName);
	}

	public CVisualStationary CreateBuildingVisual(string _PrefabName)
	{
		// The clone is activated because the preloader keeps its templates inactive.
		GameObject originalGo = Preloader.GetPreloadedVisual(m_BuildingsPrefix + _PrefabName);
		GameObject go = GameObject.Instantiate(originalGo);
		go.SetActive(true);

		return go.GetComponent<CVisualStationary>();
	}

	public CVisualCharacter CreateCharacterVisual(string _PrefabName)
	{
		// m_CharacterPrefix is empty, so _PrefabName is used as the Resources path unchanged.
		GameObject prefab = (GameObject) Resources.Load(m_CharacterPrefix+_PrefabName);
		if (prefab != null)
		{
			GameObject go = GameObject.Instantiate(prefab);
			CUnityUtils.SetLayerRecursive(go, CRGlobals.TerrainLayer);
			return go.GetComponent<CVisualCharacter>();
		}
		else
		{
			throw new GameConfigException("CreateCharacterVisual(): "+_PrefabName+" not found!");
		}
	}

	public CVisual CreateVisual(string _PrefabName)
	{
		GameObject prefab = (GameObject) Resources.Load(m_BasePrefix+_PrefabName);

		CVisual visual = null;
		if (prefab != null)
		{
			GameObject go = GameObject.Instantiate(prefab);
			visual = go.GetComponent<CVisual>();
		}

		// This covers both a missing prefab and a prefab without a CVisual component.
		if (visual == null)
		{
			throw new GameConfigException("CreateVisual(): "+_PrefabName+" not found!");
		}
		
		return visual;	
	}

	public GameObject CreateFromPrefab(string _PrefabName)
	{
		GameObject prefab = (GameObject) Resources.Load(m_BasePrefix+_PrefabName);
        
		if (prefab != null)
		{
			GameObject go = GameObject.Instantiate(prefab);
			return go;
		}
		else
		{
			throw new GameConfigException("CreateFromPrefab(): "+_PrefabName+" not found!");
		}	
	}

	
	public void CreateAndSpawnStationary(CSpawnStationaryParams _params)
	{
		CEntityGridObject	entity					= (CEntityGridObject)CreateEntity( new CEntityDescriptionContainer(_params.Description) );
		entity.CreateVisualObject();

		CVisual				visual					= entity.Visual;

		int					x						= -1;
		int					y						= -1;

		if (visual != null)
		{
			tk2dTileMap		tileMap					= CTerrain.Current.Grid.TileMap;

			// Placement order: the explicit position first, then the tile under the screen centre,
			// for example (512, 384) on a 1024x768 screen, and finally tile (0, 0) after logging.
			if (_params.Pos != SGridPos.Invalid)
			{
				x									= _params.Pos.x;
				y									= _params.Pos.y;
			}
			else if(!tileMap.GetTileAtScreenPosition(CCamera2DSmooth.Instance.Camera, new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0), out x, out y))
			{
				CDralaviaDebug.LogError("GetTileAtScreenPosition failed: Camera" + CCamera2DSmooth.Instance.Camera + " Screen.width: " + Screen.width + " height: " + Screen.height);
				x											= 0;
				y											= 0;
			}
			
			visual.transform.position						= tileMap.GetTileCenterPosition(x, y);
			CVisualStationary
						visualStationary					= visual as CVisualStationary;

			if (visualStationary != null)
			{
				visualStationary.SnapToGrid(tileMap.GetTileCenterPosition(x, y));
			}

			CVisualGridObject GridObject = visual as CVisualGridObject;
			// This uses Unity's object-to-bool conversion, which is false for null or destroyed
			// components.
			if (GridObject)
			{
				GridObject.GridPosition = new SGridPos(x,y);
				entity.GridPosition = GridObject.GridPosition;
			}

			// After spawning, the entity is selected and scope-checked at (x, y). The cast
			// requires a stationary entity. When the visual is null, the entity is created but
			// never spawned.
			CEntityManager.Instance.SpawnEntity(entity, _params);
			
			CSelectionManager.Instance.SelectEntity(entity, true);
			CSelectionManager.Instance.CheckScopeStatus( CTerrain.Current.Grid, new SGridPos(x, y), (CEntityStationary)entity);
		}
	}

	public void CreateAndSpawnCharacter(CEntityDescriptionCharacter _Description)
	{
		CreateAndSpawnCharacter(_Description, null);
	}

	public void CreateAndSpawnCharacter(CEntityDescriptionCharacter _Description, Action<CEntityCharacterCore> _OnSuccess)
	{
		CEntity entity = CreateEntity( new CEntityDescriptionContainer(_Description) );
		entity.CreateVisualObject();

		CEntityCharacterCore character = entity as CEntityCharacterCore;
		
		CVisual	visual = entity.Visual;
		if (visual != null)
		{
			// Characters are added as grid objects directly instead of going through SpawnEntity.
			// The callback runs only when a visual exists and receives null if the entity isn't a
			// CEntityCharacterCore.
			CEntityManager.Instance.AddEntityGridObject((CEntityGridObject)entity);
			if ( _OnSuccess != null )
			{
				_OnSuccess(character);
			}
		}
	}

	public CEntityCharacterCore CreateCharacterTemporary(CEntityDescriptionCharacter _Description, Action<CEntityCharacterCore> _OnSuccess)
	{
		CEntity entity = CreateEntity( new CEntityDescriptionContainer(_Description) );
		entity.CreateVisualObject();

		CEntityCharacterCore character = entity as CEntityCharacterCore;
		
		CVisual	visual = entity.Visual;
		if (visual != null)
		{
			// Temporary characters go through SpawnEntity and get their visual initialised here.
			// The character is returned even when it has no visual.
			CEntityManager.Instance.SpawnEntity((CEntityGridObject)entity);
			visual.OnInit();
			if ( _OnSuccess != null )
			{
				_OnSuccess(character);
			}
		}
		
		return character;	
	}
	
	public void SpawnTemporaryCharacter(CEntityCharacterCore _character)
	{
		CVisual	visual = _character.Visual;
		if (visual != null)
		{
			// This completes a character made by CreateCharacterTemporary: it is added as a grid
			// object, then ResetSpawnEntity is called.
			CEntityManager.Instance.AddEntityGridObject((CEntityGridObject)_character);
			CEntityManager.Instance.ResetSpawnEntity();
		}
	}
}
