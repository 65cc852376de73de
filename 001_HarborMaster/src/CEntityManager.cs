/*
 * Keeps the set of live game entities and runs their lifecycle. AddEntity gives an entity a UID
 * and queues it, and each manager update spawns at most one queued entity: it builds the entity's
 * visual, files it into the type lists and tries to place it on the terrain grid. Removal is
 * deferred in the same way: RemoveEntity only marks an entity, and the next update takes it out of
 * the lists and the grid, raises OnEntityRemoved and pushes its final state to the game service.
 * Late update syncs entities flagged dirty. A separate placement flow holds one spawned entity
 * until PlaceSelectedEntity commits it or a Remove method drops it. Serialize and OnDeSerialize
 * convert stationaries, characters and expansion zones to and from a container, in that order.
 */
using Dralavia;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HarborMaster;
using System;
using System.Runtime.CompilerServices;

/// <summary>
/// Singleton manager: OnAddManager sets the static instance and OnRemoveManager clears it, so
/// Instance is null before registration and after removal.
/// </summary>
public class CEntityManager : CSerializableManagerBase
{
    /// <summary>
    /// Signature for listeners registered with AddOnGridChanged. They run after every grid object
    /// in the entity list has received its own OnGridChanged call.
    /// </summary>
    public delegate void OnGridChangedDelegate();

    private static CEntityManager m_Instance = null;
    /// <summary>
    /// Hooks for outside listeners. Each Notify method below checks its hook with IsValid before
    /// invoking it, so an unset hook is skipped and raises nothing.
    /// </summary>
    public CDralaviaGenericDelegate<Action<CEntity>> OnEntityAdded;
    public CDralaviaGenericDelegate<Action<CEntityStationary>> OnStationaryPlaced;
	/// <summary>
	/// Receives the building with its old and new stage. OnNewStage fires it with the pair
	/// (CurrentStage - 1, CurrentStage).
	/// </summary>
	public CDralaviaGenericDelegate< Action< CEntityBuilding, int, int > > OnBuildingUpgraded;
    public CDralaviaGenericDelegate<Action<CEntity, int, int>> OnEntityLevelChanged;
    public CDralaviaGenericDelegate<Action<CEntity, int, CRTypes.ESlotType>> OnEntitySlotBought;
	public CDralaviaGenericDelegate< Action< CEntity > > OnEntityRemoved;
    public CDralaviaGenericDelegate<Action<CEntity, CEntity>> OnEntityLinked;
	public CDralaviaGenericDelegate< Action< CCharacterWish > > OnCharacterWishChanged;
    public CDralaviaGenericDelegate<Action<CCharacterWish, CEntityStationary, CResourceTable>> OnCharacterWishFulfilled;
    public CDralaviaGenericDelegate<Action<CEntityHuman, int, CResourceTable>> OnGuestDeparted;
    public CDralaviaGenericDelegate<Action<CEntityHorse, CResourceTable>> OnHorseSold;
    public CDralaviaGenericDelegate<Action<bool>> OnEditModeChanged;

    /// <summary>
    /// Hands out UIDs in the range 10000 to int.MaxValue and maps them back to entities for
    /// GetEntityByUIDOrNull. AddEntity allocates here before queuing, RemoveFromEntityList frees a
    /// UID that is not -1, and ClearEntityLists resets the allocator.
    /// </summary>
    private CUIDAllocator<CEntity> m_uidAllocator = new CUIDAllocator<CEntity>(10000, int.MaxValue);

    public static CEntityManager Instance
    {
        get
        {
            return m_Instance;
        }
    }

	// this check is for entities which are dirty because of foreign game states.
	// if true, the entity should not be synced again to the game service.
	private bool m_bIsForeignGameLoaded;
    /// <summary>
    /// While true, OnUpdateManager skips the per-frame CGuiInsceneWishes update. Clear(true) sets
    /// it back to false, and each assignment is written to the log.
    /// </summary>
    public bool isForeignGameLoaded
    {
        get
        {
            return m_bIsForeignGameLoaded;
        }
        set
        {
            CDralaviaDebug.LogError("SET FOREIGN GAME TO: "+value);
            m_bIsForeignGameLoaded = value;
        }
    }

    private bool m_bEditModeEnabled = false;
    /// <summary>
    /// The private setter raises OnEditModeChanged on each assignment while the hook is valid, even
    /// if the value does not change. The enable and disable methods check the current state first,
    /// so they only assign on a real change.
    /// </summary>
    public bool EditModeEnabled
    {
        get
        {
            return m_bEditModeEnabled;
        }
        private set
        {
            m_bEditModeEnabled = value;
            if (this.OnEditModeChanged != null && this.OnEditModeChanged.Valid)
            {
                this.OnEditModeChanged.Invoke(m_bEditModeEnabled);
            }
        }
    }

    /// <summary>
    /// Settings for the flag painter in UpdateFlagEdit. CurrentFlag is the flag painted with the
    /// left button, and BrushSize is the half-width of the square brush in tiles.
    /// </summary>
    public bool GridFlagEditEnabled { get; set; }
    public bool LevelDesignModeEnabled { get; set; }
    public CGrid.EMapFlags CurrentFlag { get; set; }
    public int BrushSize { get; set; }

    /// <summary>
    /// Entities that have gone through AddToEntityList. Entity updates, dirty syncing, type queries
    /// and the ForEach helpers all walk this list.
    /// </summary>
    private List<CEntity> m_EntityList = null;

	/// <summary>
	/// Entities that AddEntity accepted but that have not spawned yet. SpawnEntitiesWaitingForSpawn
	/// drains them one per call, and GetNumStationariesOfType counts them as well.
	/// </summary>
	private Queue< CEntity > m_SpawnedEntities;

    /// <summary>
    /// Stationaries among the live entities. Serialize writes from this list, and the stationary
    /// counts and searches read it.
    /// </summary>
    private List<CEntityStationary> m_Stationaries = null;

    /// <summary>
    /// One list per excavatable category. OnAddManager creates the lists, so looking up a category
    /// only works after the manager has been added.
    /// </summary>
    private Dictionary<EExcavatableCategory, List<CEntityExacavatable>> m_Excavatables = new Dictionary<EExcavatableCategory, List<CEntityExacavatable>>();

	private List< CEntityExpansionZone > m_ExpansionZones = null;

	private CEntityMainBuilding m_MainBuilding = null;

    private CEntityMissionBuilding m_MissionBuilding = null;


    #region READONLY_LISTS
    /// <summary>
    /// The returned wrapper is a view of the live list rather than a copy, so it shows later
    /// additions and removals. Callers cannot change the list through it.
    /// </summary>
    public System.Collections.ObjectModel.ReadOnlyCollection<CEntity> GetEntityList()
    {
        return m_EntityList.AsReadOnly();
    }
	#endregion


    #region EVENTS
    bool m_bFirstFrame = true;

    /// <summary>
    /// Entities marked by RemoveEntity and removed at the next update. The filtered ForEach helpers
    /// skip anything in here, so a marked entity stops getting their callbacks before it is
    /// actually removed.
    /// </summary>
    List<CEntity> m_DespawnedEntities = null;

    /// <summary>
    /// The single entity the player is currently positioning. SpawnEntity does not add it to
    /// m_EntityList; it joins through AddEntityGridObject only once PlaceSelectedEntity succeeds.
    /// </summary>
    CEntityGridObject m_SpawnedEntity = null;
    /// <summary>
    /// Optional parameters of the pending spawn, holding a garage entity and success and abort
    /// callbacks. They are cleared after TriggerOnSuccess or TriggerOnAbort.
    /// </summary>
    CSpawnStationaryParams m_SpawnedStationaryParams = null;

    /// <summary>
    /// Set when a grid object is placed, moved or removed. The next update with updating enabled
    /// calls _OnGridChanged once, so several changes in one frame produce one notification.
    /// </summary>
    bool m_bGridChanged = false;
    OnGridChangedDelegate m_OnGridChanged = null;

	/// <summary>
	/// MethodImplOptions.Synchronized makes the method lock on this instance, so concurrent add and
	/// remove calls do not interleave.
	/// </summary>
	[MethodImpl (MethodImplOptions.Synchronized)]
	public void AddOnGridChanged(OnGridChangedDelegate _Listener)
	{
		// Removing first means a listener is never registered twice; removing a listener that was
		// not registered has no effect on a delegate.
		m_OnGridChanged -= _Listener;
		m_OnGridChanged += _Listener;
	}

	[MethodImpl (MethodImplOptions.Synchronized)]
	public void RemoveGridChanged(OnGridChangedDelegate _Listener)
	{
		m_OnGridChanged -= _Listener;
	}

    /// <summary>
    /// Return main building, could be null if main building doesnt exist already/anymore
    /// </summary>
	public CEntityMainBuilding MainBuilding {
		get { 
			return m_MainBuilding;
		}
	}

    /// <summary>
    /// Return mission building, could be null if mission building doesnt exist already/anymore
    /// </summary>
    public CEntityMissionBuilding MissionBuilding
    {
        get
        {
            return m_MissionBuilding;
        }
    }

    public bool IsFirstFrame
    {
        get
        {
            return m_bFirstFrame;
        }
    }

    /// <summary>
    /// Clears the selection, then turns on edit mode and shows the grid. Does nothing if edit mode
    /// is already on or level design mode is active.
    /// </summary>
    public void EnableEditMode()
    {
        if (!EditModeEnabled && !LevelDesignModeEnabled)
        {
            CSelectionManager.Instance.Deselect();

            EditModeEnabled = true;
            ShowGrid(true);
        }
    }

    /// <summary>
    /// No global deselect is executed. To deselect ySelection manager
    /// </summary>
    public void EnableDragEditMode()
    {
        // Same guard as EnableEditMode, but the current selection is kept.
        if (!EditModeEnabled && !LevelDesignModeEnabled)
        {
            EditModeEnabled = true;
            ShowGrid(true);
        }
    }

    public void DisableEditMode()
    {
        // If the pending spawned entity is still selected, RemoveSelectedEntity drops it and fires
        // its spawn params' abort callback. The drag and the selection are then ended.
        if (EditModeEnabled && !LevelDesignModeEnabled)
        {
            EditModeEnabled = false;
            ShowGrid(false);
            if (SpawnedEntity != null)
            {
                if (CSelectionManager.Instance.SelectedEntity == SpawnedEntity)
                {
                    CEntityManager.Instance.RemoveSelectedEntity();
                }
            }
            CSelectionManager.Instance.EndDrag();
            CSelectionManager.Instance.Deselect();
        }
    }

    public void NotifyBuildingUpgraded(CEntityBuilding _Building, int _OldStage, int _NewStage)
    {
		if( CDralaviaGenericDelegate< Action< CEntityBuilding, int, int > >.IsValid( this.OnBuildingUpgraded ) )
			this.OnBuildingUpgraded.Invoke( _Building, _OldStage, _NewStage );
    }

    public void NotifyBuildingPrestigeLevelChanged(CEntity _Entity, int _OldLevel, int _NewLevel)
    {
		if( CDralaviaGenericDelegate<Action<CEntity, int, int>>.IsValid( this.OnEntityLevelChanged ) )
            this.OnEntityLevelChanged.Invoke(_Entity, _OldLevel, _NewLevel);
    }

    /// <summary>
    /// Listeners run first. A factory that bought a PRODUCT slot then gets UpdateInactiveHandling.
    /// </summary>
    public void NotifyEntitySlotBought(CEntity _entity, int _slotId, CRTypes.ESlotType _slotType)
    {
        if (CDralaviaGenericDelegate<Action<CEntity, int, CRTypes.ESlotType>>.IsValid(this.OnEntitySlotBought))
            this.OnEntitySlotBought.Invoke(_entity, _slotId, _slotType);

        if (_entity is CEntityBuildingFactory && _slotType == CRTypes.ESlotType.PRODUCT)
        {
            (_entity as CEntityBuildingFactory).UpdateInactiveHandling();
        }
    }

    public void NotifyEntityLinked(CEntity _src, CEntity _dst)
    {
        if (CDralaviaGenericDelegate<Action<CEntity, CEntity>>.IsValid(this.OnEntityLinked))
            this.OnEntityLinked.Invoke(_src, _dst);
    }

	public void NotifyCharacterWishChanged( CCharacterWish _wish )
	{
        if (CDralaviaGenericDelegate<Action<CCharacterWish>>.IsValid(this.OnCharacterWishChanged))
            this.OnCharacterWishChanged.Invoke(_wish);
	}

    public void NotifyCharacterWishFulfilled(CCharacterWish _wish, CEntityStationary _building, CResourceTable _reward)
    {
        if (CDralaviaGenericDelegate<Action<CCharacterWish, CEntityStationary, CResourceTable>>.IsValid(this.OnCharacterWishFulfilled))
            this.OnCharacterWishFulfilled.Invoke(_wish, _building, _reward);
    }

    public void NotifyGuestDeparted(CEntityHuman _character, int _spentBudget, CResourceTable _tippedReward)
    {
        if (CDralaviaGenericDelegate<Action<CEntityHuman, int, CResourceTable>>.IsValid(this.OnGuestDeparted))
            this.OnGuestDeparted.Invoke(_character, _spentBudget, _tippedReward);
    }

    public void NotifyHorseSold(CEntityHorse _horse, CResourceTable _profit)
    {
        if (CDralaviaGenericDelegate<Action<CEntityHorse, CResourceTable>>.IsValid(this.OnHorseSold))
            this.OnHorseSold.Invoke(_horse, _profit);
    }
    #endregion

    #region private methods

    /// <summary>
    /// Shows or hides the terrain's grid renderer; used only by the edit mode switches.
    /// </summary>
    private void ShowGrid(bool _Enable)
    {
        CDralaviaDebug.Log("ShowGrid " + _Enable);
        CTerrainManager.Instance.Terrain.GridRenderer.Show(_Enable);
    }
    #endregion

	public CEntityGridObject SpawnedEntity 
	{
		get {
			return m_SpawnedEntity;
		}
	}
	/// <summary>
	/// Only forgets the reference. The entity is not removed and no spawn params callback runs.
	/// </summary>
	public void ResetSpawnEntity()
	{
		m_SpawnedEntity = null;
	}

    public void Clear()
    {
        Clear(false);
    }

    /// <summary>
    /// Resets to an empty world, in this order: deselect, leave edit mode, deinitialize and forget
    /// all entities and clear the grid, hide expansion zone objects, restart pathfinding, then
    /// clear characters and wish GUI data. The selection is cleared before DisableEditMode, so its
    /// check for a selected spawned entity finds nothing; the reference is dropped just after.
    /// </summary>
    public void Clear(bool bWishForeignGameLoded)
    {
        if (bWishForeignGameLoded)
        {
            isForeignGameLoaded = false;
        }
        CSelectionManager.Instance.Deselect();
        DisableEditMode();
        m_SpawnedEntity = null;
        ClearListsAndGrid();
        if (CEntityExpansionZone.EntityRootObject != null)
        {
            // Children of the shared expansion zone root are deactivated, not destroyed.
            foreach (Transform child in CEntityExpansionZone.EntityRootObject.transform)
            {
                child.gameObject.SetActive(false);
            }
        }
        // Cancelling stops pending jobs from the old world, and allowing new jobs again lets
        // pathfinding serve the next world.
        CPathfindingManager.Instance.CancelAllCurrentJobs();
        CPathfindingManager.Instance.AllowNewJobs();
        CCharacterManager.Instance.Clear();
        CGuiInsceneWishes.ClearStaticData();
    }

	protected override void OnAddManager()
	{
		// Registers the singleton. Per-entity updating starts off; spawning and despawning still
		// run, because OnUpdateManager does them before it checks UpdatingEnabled.
		m_Instance = this;
		
		UpdatingEnabled = false;

        base.OnAddManager();

        // Edit mode starts false, so this call returns before it touches any list, which are only
        // created below.
        DisableEditMode();

		m_EntityList = new List<CEntity>(128);
		m_SpawnedEntities = new Queue< CEntity >(128);
		m_Stationaries = new List<CEntityStationary>(128);
		// Steps through each enum value from Obstacles to just below NumCategories, creating one
		// list per category.
		for (EExcavatableCategory category = EExcavatableCategory.Obstacles; category < EExcavatableCategory.NumCategories; ++category)
		{
			m_Excavatables[category] = new List<CEntityExacavatable>();	
		}
		m_ExpansionZones = new List<CEntityExpansionZone>(16);
		m_DespawnedEntities = new List<CEntity>(64);

        CSelectionManager.Instance.Deselect();
        m_SpawnedEntity = null;
    }

    /// <summary>
    /// Runs one update pass with zero elapsed time.
    /// </summary>
    public void UpdateManager()
    {
        OnUpdateManager(0f);
    }

	/// <summary>
	/// Three separate passes make every entity's early fix run before any late fix, and every fix
	/// run before any post-deserialize hook. Only entities already moved from the spawn queue into
	/// m_EntityList are visited.
	/// </summary>
	public void OnPostDeserializedGameDone()
    {
        CCharacterWishManager.Instance.InitializeWishManager();

        foreach (CEntity entry in m_EntityList)
        {
            entry.TryFixIllegalStates();
        }
        foreach (CEntity entry in m_EntityList)
        {
            entry.TryFixIllegalStates_Late();
        }
        foreach (CEntity entry in m_EntityList)
        {
            entry.OnPostDeserializedGameDone();
        }
    }

	public int GetNumEntitiesWaitingForSpawn()
	{
		return m_SpawnedEntities.Count;
	}

	/// <summary>
	/// Spawns at most one queued entity per call. Example: after a load has queued 300 entities,
	/// the update loop alone needs 300 updates to spawn them all; a caller can loop while
	/// GetNumEntitiesWaitingForSpawn is above zero to finish at once.
	/// </summary>
	public void SpawnEntitiesWaitingForSpawn()
	{
		if( m_SpawnedEntities.Count > 0 )
		{
			CEntity entity = m_SpawnedEntities.Dequeue();

            // An existing visual is reused; one is created only if missing.
            if (entity.Visual == null)
			    entity.CreateVisualObject();

			CUnityUtils.SetLayerRecursive( entity.VisualTransform.gameObject, CRGlobals.TerrainLayer );

			// Passes true so grid flags are ignored when placing. PostInit and OnEntityAdded come
			// after this, so they see the entity already in the lists and on the grid.
			AddToEntityList( entity, true );

			entity.PostInit();

			if( CDralaviaGenericDelegate< Action< CEntity > >.IsValid( this.OnEntityAdded ) )
				this.OnEntityAdded.Invoke( entity );
        }
    }

	/// <summary>
	/// For each marked entity: takes it out of all lists and the grid, raises OnEntityRemoved, then
	/// syncs its last serialized state and its production data. The batch is cleared at the end. An
	/// entity that is not a stationary, character core or expansion zone makes
	/// SyncEntityToGameService throw, which stops the batch.
	/// </summary>
	private void DespawnEntities()
	{
		if( m_DespawnedEntities.Count > 0 )
		{
			foreach( var entity in m_DespawnedEntities )
			{
				RemoveFromEntityList(entity);

				if( CDralaviaGenericDelegate< Action< CEntity > >.IsValid( this.OnEntityRemoved ) )
					this.OnEntityRemoved.Invoke( entity );

                SyncEntityToGameService(entity);
                CProductionManager.Instance.SyncDirtyProducers(entity);
            }
			m_DespawnedEntities.Clear();
		}
	}

    /// <summary>
    /// Spawning, despawning and the spawned character's temporary update run on every call. The
    /// wish GUI, grid notification, entity updates and input handling wait for UpdatingEnabled.
    /// </summary>
    protected override void OnUpdateManager(float aTimeElapsed)
    {
        base.OnUpdateManager(aTimeElapsed);

		SpawnEntitiesWaitingForSpawn();

		DespawnEntities();

        // The spawned entity is not in m_EntityList and gets no OnUpdate, so a character being
        // placed is driven here.
        if (SpawnedEntity is CEntityCharacterCore)
        {
            (SpawnedEntity as CEntityCharacterCore).OnTempUpdate();
        }

        if (!UpdatingEnabled)
            return;

		if( !isForeignGameLoaded )
			CGuiInsceneWishes.UpdateSingleCall();

        // The grid notification runs before entity updates, so entities see this frame's grid
        // changes in their OnUpdate.
        if (m_bGridChanged)
        {
            _OnGridChanged();
        }

        // OnUpdate must not change m_EntityList directly, because List enumeration throws on
        // modification. AddEntity and RemoveEntity only queue or mark, so they can be called from
        // here.
        foreach( CEntity entity in m_EntityList )
        {
            entity.OnUpdate();
        }

        // While flags are being painted, the selection manager gets no update. Holding Shift turns
        // camera scrolling off so dragging paints rather than pans.
        if (GridFlagEditEnabled)
        {
            UpdateFlagEdit();

            if( Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift) )
            {
                CInputManager.Instance.EnableScrolling = false;
            }
            else
            {
                CInputManager.Instance.EnableScrolling = true;             
            }
        }
        else
        {
            CSelectionManager.Instance.OnUpdateManager(aTimeElapsed);
        }
        CSelectionManager.Instance.UpdateInputLock();
    }

    protected override void OnLateUpdateManager()
    {
        base.OnLateUpdateManager();
        // Syncing runs in late update, after every entity has updated, so changes made this frame
        // are pushed in the same frame.
        SyncGameToToGameService();
    }

    /// <summary>
    /// Sends each dirty entity to the game service, which clears its dirty flag. When production
    /// serialization is on, producer data is synced for every entity. Wish links are synced after
    /// the loop. While updating is disabled nothing is sent, so entities made dirty during a load
    /// wait until updating resumes.
    /// </summary>
    private void SyncGameToToGameService()
    {
        if (!UpdatingEnabled)
            return;

        bool dirtySyncProducerEnabled = CProductionManager.Instance.serializationEnabled;

        for (int i = 0; i < m_EntityList.Count; ++i)
        {
            if (m_EntityList[i].dirty)
                SyncEntityToGameService(m_EntityList[i]);

            //Sync inside production loop
            if (dirtySyncProducerEnabled)
                CProductionManager.Instance.SyncDirtyProducers(m_EntityList[i]);
        }

        CCharacterManager.Instance.SyncWishLinksToGamesave();
    }

    /// <summary>
    /// Picks the category by runtime type in a fixed order: stationary, then character core, then
    /// expansion zone. The dirty flag is cleared only after the data has been handed over. Any
    /// other type raises GameConfigException.
    /// </summary>
    private void SyncEntityToGameService(CEntity entity)
    {
        CEntityStationary entityStationary = entity as CEntityStationary;
        CSerializedEntity serializedEntity;
        if (entityStationary != null)
        {
            serializedEntity = entityStationary.Serialize();

            CGameServiceManager.Instance.SyncData(ESerializedEntityCategory.STATIONARY, serializedEntity);
            entityStationary.dirty = false;
            return;
        }

        CEntityCharacterCore entityCharacter = entity as CEntityCharacterCore;
        CSerializedCharacter serializedCharacter;
        if (entityCharacter != null)
        {
            serializedCharacter = (CSerializedCharacter)entityCharacter.Serialize();

            CGameServiceManager.Instance.SyncData(ESerializedEntityCategory.CHARACTER, serializedCharacter);
            entityCharacter.dirty = false;
            return;
        }

        CEntityExpansionZone entityExpansionZone = entity as CEntityExpansionZone;
        if (entityExpansionZone != null)
        {
            CSerializedExpansionZone serializedExpansionZone = entityExpansionZone.Serialize();

            CGameServiceManager.Instance.SyncData(ESerializedEntityCategory.EXPANSION_ZONE, serializedExpansionZone);
            entityExpansionZone.dirty = false;
            return;
        }

        throw new GameConfigException("No sync method specified for that entity: " + entity.ToString());
    }

    /// <summary>
    /// Paints grid level flags under the cursor while Shift is held. The left button paints
    /// CurrentFlag and the right button clears the GridLevelMask bits; if both are down the right
    /// button wins, and with neither nothing happens. A CurrentFlag of None makes the left button
    /// clear as well.
    /// </summary>
    private void UpdateFlagEdit()
    {
        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            CGrid.EMapFlags flag = this.CurrentFlag;

            if (Input.GetMouseButton(1))
            {
                flag = CGrid.EMapFlags.None;
            }
            else if (!Input.GetMouseButton(0))
            {
                return;
            }

            Vector3 _screenPos = Input.mousePosition;

            int _gridX, _gridY;
            // Offsets from -BrushSize to +BrushSize. With BrushSize 2 this is {-2,-1,0,1,2}, so a
            // 5x5 square around the cursor tile is painted; BrushSize 0 paints only the cursor
            // tile.
            int[] BrushValues = new int[((this.BrushSize * 2) + 1)];
            {
                int i = 0;
                for (int j = -BrushSize; j <= BrushSize; j++)
                {
                    BrushValues[i++] = j;
                }
            }

            if (CTerrain.TileMap.GetTileAtScreenPosition(CCamera2DSmooth.Instance.Camera, _screenPos, out _gridX, out _gridY))
            {
                for (int x = 0; x < BrushValues.Length; x++)
                {
                    for (int y = 0; y < BrushValues.Length; y++)
                    {
                        int _GridX = (_gridX + BrushValues[x]);
                        int _GridY = (_gridY + BrushValues[y]);

                        // Brush tiles outside the grid are skipped, so at an edge only part of the
                        // square is painted.
                        if (0 <= _GridX && _GridX < CTerrainManager.Instance.Terrain.Grid.Width && 0 <= _GridY && _GridY < CTerrainManager.Instance.Terrain.Grid.Height)
                        {
                            if (flag == CGrid.EMapFlags.None)
                            {
                                CTerrainManager.Instance.Terrain.Grid.Grid[_GridX, _GridY] = CTerrainManager.Instance.Terrain.Grid.Grid[_GridX, _GridY].ClearFlag(CGrid.GridLevelMask);
                            }
                            else
                            {
                                CTerrainManager.Instance.Terrain.Grid.Grid[_GridX, _GridY] = CTerrainManager.Instance.Terrain.Grid.Grid[_GridX, _GridY].SetFlag(flag);
                            }
                        }
                    }
                }
            }
        }
    }
    #region ENTITY_MAINTENANCE
    /// <summary>
    /// Undoes AddToEntityList at once: removes the entity from the main and type lists, frees its
    /// UID, takes grid objects off the grid, unregisters characters, calls OnDeInit and marks
    /// harbor values dirty. No event is raised and nothing is synced; DespawnEntities adds both
    /// around this call.
    /// </summary>
    public void RemoveFromEntityList(CEntity entity)
	{
		m_EntityList.Remove(entity);

        if (entity.uid != -1)
        {
            m_uidAllocator.FreeUID(entity);
        }

        CEntityExacavatable excavatable = entity as CEntityExacavatable;
		if( excavatable != null )
		{
			var category = excavatable.Category;
			m_Excavatables[category].Remove(excavatable);
		}

		CEntityExpansionZone expansionZone = entity as CEntityExpansionZone;
		if( expansionZone != null )
		{
			m_ExpansionZones.Remove(expansionZone);
		}

		CEntityStationary entityStationary = (entity as CEntityStationary);
		if( entityStationary != null )
		{
			m_Stationaries.Remove(entityStationary);
            RemoveEntityFromGrid(entityStationary);
		}

        CEntityCharacter entityCharacter = (entity as CEntityCharacter);
        if(entityCharacter != null )
            CCharacterManager.Instance.RemoveCharacter(entityCharacter);

        var entityCharacterSpecial = (entity as CEntityCharacterSpecial);
        if (entityCharacterSpecial != null)
            CCharacterManager.Instance.RemoveCharacterSpecial(entityCharacterSpecial);

        if (entity is CEntityGridObject) // but is it placed on grid?
        {
            CEntityPersonal.AbortTaskForEntity(entity as CEntityGridObject);
            RemoveEntityFromGrid(entity as CEntityGridObject);
        }
        entity.OnDeInit();

        CPlayerManager.Instance.SetHarborValuesDirty();
	}

    private void AddToEntityList(CEntityGridObject entity)
    {
        AddToEntityList(entity, false);
    }

    /// <summary>
    /// Files the entity into every list that matches its runtime type, so one entity can land in
    /// several. It records main and mission buildings, with a later one replacing the stored
    /// reference. OnInit runs before grid placement is tried, so placement sees an initialized
    /// entity.
    /// </summary>
    private void AddToEntityList(CEntity _Entity, bool _IgnoreGridFlags)
	{
        CEntityExacavatable excavatable = _Entity as CEntityExacavatable;
		if( excavatable != null )
		{
			var category = excavatable.Category;
			m_Excavatables[category].Add(excavatable);
		}

		CEntityStationary _Stationary = (_Entity as CEntityStationary);
		if( _Stationary != null )
		{
			m_Stationaries.Add( _Stationary );
		}

        CEntityCharacter _Character = (_Entity as CEntityCharacter);
        if( _Character != null )
            CCharacterManager.Instance.AddCharacter(_Character);

        CEntityCharacterSpecial characterSpecial = (_Entity as CEntityCharacterSpecial);
        if (characterSpecial != null)
            CCharacterManager.Instance.AddCharacterSpecial(characterSpecial);

		CEntityMainBuilding mainBuilding = (_Entity as CEntityMainBuilding);
		if( mainBuilding != null )
		{
			m_MainBuilding = mainBuilding;
		}

        CEntityMissionBuilding missionBuilding = (_Entity as CEntityMissionBuilding);
        if (missionBuilding != null)
        {
            m_MissionBuilding = missionBuilding;
        }

		CEntityExpansionZone expansionZone = (_Entity as CEntityExpansionZone);
		if( expansionZone != null )
		{
			m_ExpansionZones.Add(expansionZone);
		}

        m_EntityList.Add( _Entity );
        _Entity.OnInit( CTerrainManager.Instance.Terrain );

        if (_Entity is CEntityGridObject) // but is it placed on grid?
            TryPlaceEntityOnGrid((CEntityGridObject) _Entity, _IgnoreGridFlags);
    }
    #endregion

    /// <summary>
    /// Clears the singleton before the base class removes the manager.
    /// </summary>
    protected override void OnRemoveManager()
    {
        m_Instance = null;

        base.OnRemoveManager();
	}

	/// <summary>
	/// Raycasts from the current camera through the pointer and walks up from the hit object to the
	/// nearest CVisual. Returns that visual's entity, or null if nothing is hit or no CVisual lies
	/// above the hit.
	/// </summary>
	public CEntity EntityColliderPickingTest( Vector3 aScreenPosition )
	{
		RaycastHit _hit = new RaycastHit();
		var _result = Physics.Raycast (CHorseFarmCamera.CurrentCam.ScreenPointToRay (Input.mousePosition), out _hit);
		if (_result) 
		{
			CDralaviaDebug.Log ("Collider hit: " + _hit.transform.gameObject.name);

			var _go = _hit.transform.gameObject;
			CVisual _visual = CUnityUtils.FindScriptInParent<CVisual> (_go);

			if (_visual != null)
				return _visual.Entity;
		}
		return null;
	}

	/// <summary>
	/// Temporary entitie that follows the mouse and can be placed on the grid via the command -> CEntityManager.Instance.PlaceSelectedEntity(); 		
	/// </summary>
	/// <param name="_Entity">Entity to spawn</param>
	public void SpawnEntity(CEntityGridObject _Entity)
	{
        SpawnEntity(_Entity, null);
	}

    /// <summary>
	/// Temporary entitie that follows the mouse and can be placed on the grid via the command -> CEntityManager.Instance.PlaceSelectedEntity(); 		
	/// </summary>
	/// <param name="_Entity">Entity to spawn</param>
    public void SpawnEntity(CEntityGridObject _Entity, CSpawnStationaryParams _params)
    {
        // The new params are stored before any old spawned entity is removed. The old entity goes
        // through RemoveFromEntityList directly, so no abort callback runs for it.
        m_SpawnedStationaryParams = _params;
        if (m_SpawnedEntity != null)
        {
            RemoveFromEntityList(m_SpawnedEntity);
            m_SpawnedEntity = null;
        }

        m_SpawnedEntity = _Entity;
        CUnityUtils.SetLayerRecursive(_Entity.VisualTransform.gameObject, CRGlobals.TerrainLayer);
	}

	/// <summary>
	/// Use this method instead of SpawnEntity if a static decoration entity is needed. 		
	/// </summary>
	/// <param name="_Entity">Entity to place</param>
	public void SpawnEntity( CEntityStationary _Entity, bool ignoreGridFlags)
	{
		// Places the stationary straight onto the grid. It is not queued, added to the entity list
		// or given a UID.
		TryPlaceEntityOnGrid ( _Entity , ignoreGridFlags );
	}

    /// <summary>
    /// True only when the pending spawned entity is the selected one and its params carry a garage
    /// entity.
    /// </summary>
    public bool IsSelectedEntitySpawnedFromGarage()
    {
        if (SpawnedEntity != null)
            if (CSelectionManager.Instance.SelectedEntity == SpawnedEntity)
                if (m_SpawnedStationaryParams != null && m_SpawnedStationaryParams.GarageEntity != null)
                    return true;
        return false;
    }

	/// <summary>
	/// Tries to place the selected stationary at the tile under it. For the pending spawned entity
	/// outside level design mode, a placement must also be paid for through TryBuyEntity unless it
	/// comes from the garage, and a failed purchase counts as a failed placement. On success the
	/// entity is committed; on failure it is taken off the grid and stays pending for another try.
	/// An already placed entity only moves on the grid.
	/// </summary>
	public bool PlaceSelectedEntity()
	{
		if( CSelectionManager.Instance.SelectedEntity as CEntityStationary != null )
		{
			bool _Placed = TryPlaceEntityOnGrid( CSelectionManager.Instance.SelectedEntity as CEntityStationary, LevelDesignModeEnabled );

			if (SpawnedEntity != null) 
			{
                if (CSelectionManager.Instance.SelectedEntity == SpawnedEntity) 
                {
                    if (_Placed && !CEntityManager.Instance.LevelDesignModeEnabled)
                    {
                        if (!IsSelectedEntitySpawnedFromGarage())
                        {
                            if (!CSelectionManager.Instance.SelectedEntity.TryBuyEntity())
                            {
                                _Placed = false;	// TryBuyEntity fails
                            }
                        }
                    }

                    if (_Placed)
                    {
                        if (m_SpawnedStationaryParams != null && m_SpawnedStationaryParams.GarageEntity != null)
                        {
                            var _serialized = m_SpawnedStationaryParams.GarageEntity.SerializedData as CSerializedStationary;
                            if (_serialized != null)
                            {
                                // Flip and grid position are written into the garage's saved data
                                // first, so OnDeSerialize restores the stored state while keeping
                                // the placement just chosen.
                                _serialized.flipped = m_SpawnedEntity.EntityFlipped;
                                _serialized.gridPos = m_SpawnedEntity.GridPosition;
                                m_SpawnedEntity.OnDeSerialize(_serialized);
                            }
                        }
                        m_SpawnedEntity.dirty = true;
                        // Only queues the entity, but AddEntityGridObject sets IsPlacedOnGrid
                        // straight away. The entity joins the lists at a later spawn.
                        AddEntityGridObject(m_SpawnedEntity);

                        if (m_SpawnedStationaryParams != null)
                        {
                            m_SpawnedStationaryParams.TriggerOnSuccess(m_SpawnedEntity);
                            m_SpawnedStationaryParams = null;
                        }
                    }
                    else
                        RemoveEntityFromGrid(m_SpawnedEntity);

                    if (_Placed)
                    {
                        CSelectionManager.Instance.Deselect();

                        CEntityManager.Instance.ResetSpawnEntity();
                    }
                }
			}
			return _Placed;
		}	
		return false;
	}

	/// <summary>
	/// Removes a gridobject that is currently on the grid. Only for actual placed grid objects! If u want to remove a spawned entity use RemoveSpawnedEntity() instead. 		
	/// </summary>
	public void RemoveSelectedEntity()
	{
		// The pending spawned entity is removed at once and its abort callback fires. Any other
		// selection goes through RemoveEntity and disappears at the next update. In both cases the
		// selection and the spawned reference are cleared.
		if (CSelectionManager.Instance.SelectedEntity != null) 
		{
			CDralaviaDebug.Log ("RemoveSelectedEntity: " + CSelectionManager.Instance.SelectedEntity.ToString ());

            if (SpawnedEntity != null)
            {
                if (CSelectionManager.Instance.SelectedEntity == SpawnedEntity)
                {
                    CEntityManager.Instance.RemoveFromEntityList(CSelectionManager.Instance.SelectedEntity);
                    if (m_SpawnedStationaryParams != null)
                    {
                        m_SpawnedStationaryParams.TriggerOnAbort();
                        m_SpawnedStationaryParams = null;
                    }
                }
                else
                     CEntityManager.Instance.RemoveEntity(CSelectionManager.Instance.SelectedEntity);
            }
            else
                 CEntityManager.Instance.RemoveEntity(CSelectionManager.Instance.SelectedEntity);

			CSelectionManager.Instance.Deselect ();

			ResetSpawnEntity ();
		}
	}

	/// <summary>
	/// Removes a spawned entity which is temporally following the mouse
	/// </summary>
    public void RemoveSpawnedEntity()
    {
        // Removes the spawned entity at once without firing any spawn params callback, and
        // deselects it only if it is selected.
        if (SpawnedEntity != null)
        {
            CEntityManager.Instance.RemoveFromEntityList(SpawnedEntity);

            if (CSelectionManager.Instance.SelectedEntity == SpawnedEntity)
                CSelectionManager.Instance.Deselect();
        }
        ResetSpawnEntity();
    }

    /// <summary>
    /// IsPlacedOnGrid is set only when AddEntity accepts the entity; for a duplicate the flag is
    /// left as it was.
    /// </summary>
    public bool AddEntityGridObject(CEntityGridObject _entity)
    {
        if (!AddEntity(_entity))
        {
            return false;
        }

        _entity.IsPlacedOnGrid = true;
        return true;
    }

    /// <summary>
    /// Rejects an entity that is already live or already queued, so a duplicate returns false and
    /// gets no second UID. The UID is allocated and registered here, before the entity is queued,
    /// rather than at spawn.
    /// </summary>
    public bool AddEntity(CEntity _entity)
    {
        CDralaviaDebug.Assert(_entity != null);
        if (m_EntityList.Contains(_entity))
        {
            return false;
        }
        if (m_SpawnedEntities.Contains(_entity))
        {
            return false;
        }
        m_uidAllocator.AllocateAndRegisterUID(_entity);
        m_SpawnedEntities.Enqueue(_entity);
        return true;
    }

    /// <summary>
    /// Removes a Entity that is currently on the grid. 		
    /// </summary>
    public bool RemoveEntity(CEntity _Entity)
	{
        // Only marks a live entity for removal at the next update. It returns false for an entity
        // still in the spawn queue or already marked, so a queued entity cannot be withdrawn this
        // way.
        if (!m_EntityList.Contains(_Entity))
        {
            return false;
        }

        if (!m_DespawnedEntities.Contains(_Entity))
		{
			m_DespawnedEntities.Add(_Entity);
			return true;
		}
		return false;
	}

    /// <summary>
    /// Aborts personal tasks that target the entity, removes it from the terrain grid and flags the
    /// grid as changed.
    /// </summary>
    private void RemoveEntityFromGrid(CEntityGridObject _entity)
    {
        CEntityPersonal.AbortTaskForEntity(_entity);
        CTerrainManager.Instance.Terrain.Grid.RemoveEntity(_entity);
        m_bGridChanged = true;
    }

    public bool TryPlaceEntityOnGrid(CEntityGridObject _entity, bool _ignoreGridFlags)
    {
        // Characters and entities without a grid visual are refused.
        if (_entity == null || _entity.VisualGridObject == null || _entity is CEntityCharacter)
        {
            return false;
        }

        bool _placed = false;
        SGridPos _gridPos = default(SGridPos);

        // The tile is looked up from the visual's x and z only, with height set to 0. The entity
        // snaps to that tile and is placed with its current flip.
        if (CTerrain.TileMap.GetTileAtPosition(new Vector3(_entity.VisualTransform.position.x, 0.0f, _entity.VisualTransform.position.z),
                                                out _gridPos.x, out _gridPos.y))
        {
            _entity.SnapToGrid(CTerrain.TileMap, _gridPos);
            _placed = TryPlaceEntityOnGrid(CTerrainManager.Instance.Terrain.Grid, _entity, _gridPos, _entity.VisualGridObject.Flipped, _ignoreGridFlags);
        }

        // The changed flag is raised whether or not placement succeeded. The selected entity
        // raises it only once its selection info reports a move.
        if (CSelectionManager.Instance.SelectedEntity != _entity || (CSelectionManager.Instance.SelectedStationaryInfo != null && CSelectionManager.Instance.SelectedStationaryInfo.HasMoved(_entity)))
        {
            m_bGridChanged = true;
        }

        return _placed;
    }

    public bool TryPlaceEntityOnGrid(CGrid _grid, CEntityGridObject _entity, SGridPos _gridPos, bool _flipped, bool _ignoreGridFlags)
    {
        // The previous placement is restored when the grid refuses, unless a spawned entity is
        // pending or the entity is an expansion zone; then the refused position is kept. A
        // successful stationary placement raises OnStationaryPlaced.
        CEntityGridPlacement _backup = _entity.GridPlacement;

        bool _placed = _grid.TryPlaceEntity(_gridPos, _entity, _flipped, _ignoreGridFlags);
        if (!_placed)
        {
            if (m_SpawnedEntity == null && !(_entity is CEntityExpansionZone))
            {
                CDralaviaDebug.LogError("snap back to: " + _backup.GridPosition.ToString());
                _entity.GridPlacement = _backup;
            }
        }
        else if (_entity is CEntityStationary)
        {
            if ( CDralaviaGenericDelegate<Action<CEntityStationary>>.IsValid( this.OnStationaryPlaced ) )
                this.OnStationaryPlaced.Invoke( (CEntityStationary)_entity );
        }
        return _placed;
    }

    public bool GetEntityGridPos(tk2dTileMap _tileMap, CEntityGridObject _entity, out SGridPos _gridPos)
    {
        // Uses the full 3D position, whereas TryPlaceEntityOnGrid sets height to 0 before the
        // lookup.
        return _tileMap.GetTileAtPosition(_entity.VisualTransform.position, out _gridPos.x, out _gridPos.y);
    }


    public int GetNumExcavatables(EExcavatableCategory _categ)
	{
		return m_Excavatables[_categ].Count;
	}

    public List<CEntityExacavatable> GetExcavatablesByCategory(EExcavatableCategory _categ)
    {
        // Returns the live list, not a copy, so changes made by the caller change the manager's
        // own bookkeeping.
        return m_Excavatables[_categ];
    }


	public int GetNumStationaries()
	{
		return m_Stationaries.Count;
	}

	public int GetNumStationariesOfType( int _descriptionId )
	{
		return GetNumStationariesOfType( _descriptionId, false );
	}

  	/// <summary>
  	/// Counts placed stationaries and also ones still queued for spawn, so limits hold while a load
  	/// or placement is pending; extra buildings are skipped when _bExcludeExtraStationaries is true.
  	/// </summary>
  	public int GetNumStationariesOfType( int _descriptionId, bool _bExcludeExtraStationaries)
  	{
  		int _n = 0;
  
		for( int i = 0; i < m_Stationaries.Count; i++ )
  		{
			var _ent = m_Stationaries[i];

			if( _ent.DescriptionContainer.Id == _descriptionId && !(_bExcludeExtraStationaries && _ent.IsExtraBuilding) )
  				_n++;
		}

        // Example: two placed entities with the id plus one queued give 3. An entity marked for
        // despawn still counts, because it stays in m_Stationaries until the next update.
        foreach (CEntity _ent in m_SpawnedEntities)
        {
            CEntityStationary _stationary = _ent as CEntityStationary;
            if (_stationary != null)
            {
                if (_stationary.DescriptionContainer.Id == _descriptionId && !(_bExcludeExtraStationaries && _stationary.IsExtraBuilding))
                    _n++;
            }
        }

  		return _n;
  	}


	/// <summary>
	/// Searches placed stationaries only, not queued ones; _minimumStage is inclusive, so 2 matches
	/// stage 2 and above.
	/// </summary>
	public List<CEntityStationary> FindStationaries( int _descriptionId, int _minimumStage )
	{
		var _res = new List<CEntityStationary>();
		for( int i = 0; i < m_Stationaries.Count; i++ )
		{
			var _ent = m_Stationaries[i];

			if( _ent.DescriptionContainer.Id == _descriptionId && _ent.CurrentStage >= _minimumStage )
				_res.Add( _ent );
		}
		return _res;
	}


	/// <summary>
	///  Returns the first entity of type T
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public T GetFirstEntityOfType<T>() where T : CEntity
	{	
		// Matches the exact type or a subclass, in list order. Entities marked for despawn are not
		// skipped here.
		for( int i = 0; i < m_EntityList.Count; i++ )
		{
			var _ent = m_EntityList[i];
			if( _ent.GetType () == typeof(T) || _ent.GetType().IsSubclassOf(typeof(T) )  )
				return (T)_ent;
		}
		return null;
	}
		
	public List<CEntity> GetAllEntitiesOfType( System.Type t )
	{
		var _res = new List<CEntity>(16);
		
		// A type outside the CEntity hierarchy gives an empty list and a warning rather than an
		// exception.
		if (t != typeof(CEntity) && !t.IsSubclassOf (typeof(CEntity)))
		{
			CDralaviaDebug.LogWarning("Cant fetch all entites, couse given type is not derived from CEntity!!! => " + t.FullName);
			return _res;
		}
		
		//Find all entires in entity list (This is way faster)
		for( int i = 0; i < m_EntityList.Count; i++ )
		{
			var _ent = m_EntityList[i];
			if( _ent.GetType() == t || _ent.GetType().IsSubclassOf( t ) )
			{
				_res.Add( _ent );
			}
		}

		return _res;
	}


	public List<T> GetAllEntitiesOfType<T>() where T :CEntity
	{
		var _res = new List<T>(16);

        //Find all entires in entity list (This is way faster)
        for (int i = 0; i < m_EntityList.Count; i++)
        {
            var _ent = m_EntityList[i];
            if (_ent.GetType() == typeof(T) || _ent.GetType().IsSubclassOf(typeof(T)))
            {
                _res.Add((T)_ent);
            }
        }

		return _res;
	}

    /// <summary>
    /// Same type match as above, with a further filter on EntityId.
    /// </summary>
    public List<T> GetAllEntitiesOfType<T>(int _EntityId) where T : CEntity
    {
        var _res = new List<T>(16);

        //Find all entires in entity list (This is way faster)
        for (int i = 0; i < m_EntityList.Count; i++)
        {
            var _ent = m_EntityList[i];
            if (_ent.GetType() == typeof(T) || _ent.GetType().IsSubclassOf(typeof(T)))
            {
                if (_ent.EntityId == _EntityId)
                {
                    _res.Add((T)_ent);
                }
            }
        }

        return _res;
    }

    /// <summary>
    /// Get entity by UID.
    /// In case of entity not found, exception will be thrown.
    /// </summary>
    /// <param name="_uid"></param>
    /// <returns></returns>
    public CEntity GetEntityByUID(int _uid)
    {
        // Same lookup as GetEntityByUIDOrNull, but a miss throws GameConfigException.
        CEntity entity = GetEntityByUIDOrNull(_uid);
        if (entity == null)
        {
            throw new GameConfigException("Entity with uid " + _uid + " not found.");
        }

        return entity;
    }

    /// <summary>
    /// Get entity by UID.
    /// In case of entity not found, null will be returned.
    /// </summary>
    /// <param name="_uid"></param>
    /// <returns></returns>
    public CEntity GetEntityByUIDOrNull(int _uid)
    {
        return m_uidAllocator.GetObjectByUIDOrNull(_uid);
    }

    public override void OnDrawGizmos()
	{
		base.OnDrawGizmos();
       
		// The grid gizmo is drawn only while a terrain exists.
		if( CTerrainManager.Instance.Terrain != null )
		    CTerrainManager.Instance.Terrain.Grid.DrawGizmo( Color.red );
	}

	/// <summary>
	/// Writes stationaries, then characters collected from the character manager, then expansion
	/// zones, then wish links; OnDeSerialize reads them back in the same order. Entities still in
	/// the spawn queue are not in m_Stationaries or m_ExpansionZones and are not written.
	/// </summary>
	public override CSerializedEntityListContainer Serialize()
	{
		var _container = new CSerializedEntityListContainer();
		for( int i = 0; i < m_Stationaries.Count; i++ )
		{
			CSerializedEntity _data = m_Stationaries[i].Serialize();
			_container.AddEntity( ESerializedEntityCategory.STATIONARY, _data );	
		}

        // Characters are copied into a list first, then serialized in a separate loop.
        List<CEntityCharacterCore> chars = new List<CEntityCharacterCore>(256);
        CCharacterManager.Instance.ForEachEntityOfType<CEntityCharacterCore>(delegate (CEntityCharacterCore _Char)
        {
            chars.Add(_Char);
        });

        for (int i = 0; i < chars.Count; i++)
		{
            CSerializedCharacter _data = (CSerializedCharacter)chars[i].Serialize();
			_container.AddEntity( ESerializedEntityCategory.CHARACTER, _data);	
		}

		for( int i = 0; i < m_ExpansionZones.Count; i++ )
		{
			CSerializedExpansionZone _data = m_ExpansionZones[i].Serialize();
			_container.AddEntity( ESerializedEntityCategory.EXPANSION_ZONE, _data);
		}

        CCharacterManager.Instance.SerializeWishLinks(_container);

        return _container;
	}

	/// <summary>
	/// Clears everything, then rebuilds each entity from its description id through the factory,
	/// applies its saved data and queues it. Nothing spawns here, so entities appear over the
	/// following updates or when the queue is drained. A failing stationary stops the load, while a
	/// failing character or expansion zone is logged and skipped.
	/// </summary>
	public override void OnDeSerialize(CSerializedEntityListContainer _container)
	{
        CDralaviaStopWatch.Start("HFSTOP:Deserialize EntityManager");

        Clear();

		// stationaries
		var _stationaryList = _container.GetEntityListOrNull( ESerializedEntityCategory.STATIONARY );
        
		if( _stationaryList != null )
		{
			for( int i = 0; i < _stationaryList.Count; i++ )
			{			
				var _data = (CSerializedStationary)_stationaryList[i];
                
				CEntityDescriptionContainer _descriptionContainer = new CEntityDescriptionContainer( _data.id );
				var _entity = CEntityFactory.Instance.CreateEntity(_descriptionContainer);
				_entity.OnDeSerialize( _data );
				AddEntityGridObject (_entity as CEntityGridObject);
			}
		}

		// characters
		var _characterList = _container.GetEntityListOrNull( ESerializedEntityCategory.CHARACTER );
		if( _characterList != null )
		{
			for( int i = 0; i < _characterList.Count; i++ )
			{			
				var _data = (CSerializedCharacter)_characterList[i];
                try
                {
                    CEntityDescriptionContainer _descriptionContainer = new CEntityDescriptionContainer(_data.id);
                    var _entity = ( CEntityCharacterCore )CEntityFactory.Instance.CreateEntity(_descriptionContainer);
                    _entity.OnDeSerialize(_data);
                    AddEntityGridObject(_entity);
                }
                catch (Exception _exception)
                {
                    CDralaviaDebug.LogError("Error on deserializing a character: " + _exception.ToString());
                }
			}
		}

		// expansion zones
		var _expansionZoneList = _container.GetEntityListOrNull( ESerializedEntityCategory.EXPANSION_ZONE );
		if( _expansionZoneList != null )
		{
			for( int i = 0; i < _expansionZoneList.Count; i++ )
			{			
				var _data = (CSerializedExpansionZone)_expansionZoneList[i];
                try
                {
                    CEntityDescriptionContainer _descriptionContainer = new CEntityDescriptionContainer(_data.id);
                    var _entity = (CEntityExpansionZone)CEntityFactory.Instance.CreateEntity(_descriptionContainer);
                    _entity.OnDeSerialize(_data);
                    AddEntityGridObject(_entity);
                }
                catch (Exception _exception)
                {
                    CDralaviaDebug.LogError("Error on deserializing expansion zone: " + _data.ToString() + " " + _exception.ToString());
                }
			}
		}

        // Wish links are restored after all characters have been queued.
        CCharacterManager.Instance.DeserializeWishLinks(_container);

        PostDeserialize();

        CDralaviaStopWatch.Stop("HFSTOP:Deserialize EntityManager");
    }

    /// <summary>
    /// Creates a fresh expansion zone for each zone description that has no entity with its UID and
    /// is not unlocked. The new zone is marked dirty so the next sync stores it. Example: a save
    /// lacking a locked zone gets it back, while an unlocked zone with no entity stays absent.
    /// </summary>
    private void PostDeserialize()
    {
        foreach (CEntityDescription desc in CDescriptionRegistry.Instance.EntityDescriptionsByUID.Values)
        {
            if (desc is CEntityDescriptionExpansionZone)
            {
                if (GetEntityByUIDOrNull(desc.m_Uid) == null)
                {
                    if (!CHomeTownManager.Instance.IsExpansionZoneUnlocked(desc.m_Uid))
                    {
                        var n = new CEntityDescriptionContainer(desc);
                        CEntityExpansionZone zoneEntity = (CEntityExpansionZone)CEntityFactory.Instance.CreateEntity(n);
                        zoneEntity.dirty = true;
                        AddEntityGridObject(zoneEntity);
                    }
                }
            }
        }
    }

	public void SerializeGridFlags()
	{
		try
		{
			// FileMode.Create overwrites the flags file at this project-relative path; any error
			// is logged and not rethrown.
			System.IO.FileStream _file = new System.IO.FileStream("Assets/Data/Resources/Data/GridFlags.bytes", System.IO.FileMode.Create, System.IO.FileAccess.Write);
			CTerrain.Current.Grid.SerializeGridLevelFlags(_file);
			_file.Close();
		}
		catch (System.Exception _e)
		{
			CDralaviaDebug.LogError (_e);
		}
	}

	public void DeserializeGridFlags()
	{
		// Reads back the file SerializeGridFlags writes, loaded as a TextAsset, and passes its
		// bytes to the grid.
		TextAsset _data = CSingleton<CDralaviaFileLoader>.GetInstance().LoadFile<TextAsset>(CDralaviaFileLoader.LoadMode.DEFAULT, "Assets/Data/Resources/Data/GridFlags.bytes", typeof(TextAsset));

		System.IO.Stream _stream = new System.IO.MemoryStream(_data.bytes);

		CTerrain.Current.Grid.DeserializeGridLevelFlags(_stream);
	}


    private void _OnGridChanged()
	{
        // The flag is cleared first, then grid objects are told, then outside listeners.
        m_bGridChanged = false;

        foreach (CEntity entity in m_EntityList)
        {
            CEntityGridObject _go = entity as CEntityGridObject;
            if (_go != null)
            {
                _go.OnGridChanged();
            }
        }

		if (m_OnGridChanged != null)
		{
			m_OnGridChanged();
		}
	}

	/// <summary>
	/// Unlike the filtered helpers below, entities marked for despawn are included.
	/// </summary>
	public void ForEachEntity( System.Action<CEntity> _Action )
	{
		foreach (CEntity entity in m_EntityList)
		{
			_Action(entity);
		}
	}

	/// <summary>
	/// Executes a lambda function for each entity of type _Type. Subclasses are not taken in consideration. If you want subclasses use ForEachEntityWithInterface
	/// </summary>
	/// <param name="_Type">Type to search for</param>
	/// <param name="_Action">Lambda function to execute on each found entity.</param>
	public void ForEachEntityOfType( System.Type _Type, System.Action<CEntity> _Action )
	{
		// Matches the exact type and also its subclasses through IsSubclassOf, skipping entities
		// marked for removal.
		foreach (CEntity entity in m_EntityList)
		{
            if (m_DespawnedEntities.Contains(entity))
                continue;

            System.Type entityType = entity.GetType();
            if (entityType == _Type || entityType.IsSubclassOf(_Type))
                _Action(entity);
		}
	}

	/// <summary>
	/// Matches through an 'as' cast, so subclasses are included.
	/// </summary>
	public void ForEachEntityOfType<TYPE>( System.Action<TYPE> _Action ) where TYPE:CEntity
	{
		foreach (CEntity entity in m_EntityList)
		{
            if (m_DespawnedEntities.Contains(entity))
                continue;

            TYPE _Entity = entity as TYPE;
			if (_Entity != null)
			{
				_Action(_Entity);
			}
		}
	}

	/// <summary>
	/// Stops after the first match in list order.
	/// </summary>
	public void ForOneEntityOfType( System.Type _Type, System.Action<CEntity> _Action )
	{
		foreach (CEntity entity in m_EntityList)
		{
            if (m_DespawnedEntities.Contains(entity))
                continue;

            System.Type entityType = entity.GetType();
			if (entityType == _Type || entityType.IsSubclassOf(_Type))
			{
				_Action(entity);
				return;
			}
		}
	}

	public void ForOneEntityOfType<TYPE>( System.Action<TYPE> _Action ) where TYPE:CEntity
	{
		foreach (CEntity entity in m_EntityList)
		{
            if (m_DespawnedEntities.Contains(entity))
                continue;
            
            TYPE _Entity = entity as TYPE;
			if (_Entity != null)
			{
				_Action(_Entity);
				return;
			}
		}
    }

    /// <summary>
    /// Any entity castable to INTERFACE is passed, apart from those marked for removal.
    /// </summary>
    public void ForEachEntityWithInterface<INTERFACE>(System.Action<INTERFACE> _Action) where INTERFACE : class
    {
        foreach (CEntity entity in m_EntityList)
        {
            if (m_DespawnedEntities.Contains(entity))
                continue;

            INTERFACE _Entity = entity as INTERFACE;
            if (_Entity != null)
            {
                _Action(_Entity);
            }
        }
    }
    
    /// <summary>
    /// DO NOT USE THIS BUT ForEachEntityWithInterface UNTIL NECESSARY!
    /// If you really need it create an issue that this function should be improved in the future.
    /// More specifically, ForEachEntityOfType should only take an entity Type as a param. But it cannot check for inherited entity types.
    /// The functionality added here iterates over all entities and checks if they're of the same type or if the entity type is derived from the specified type.
    /// In the latter case, it should be an interface rather than a entity. Unfortunately, entities cannot inherit from interfaces in the common sense.
    /// Hence, an interface has to be passed into the function.
    /// </summary>
    public void ForEachEntityOfType<TYPE, PARAMETER>(System.Func<TYPE, PARAMETER, bool> _Action, PARAMETER _Param) where TYPE : CEntity
    {
        // Stops at the first call that returns false. Example: an action that returns false once
        // it has seen three matches visits only those three.
        foreach (CEntity entity in m_EntityList)
        {
            if (m_DespawnedEntities.Contains(entity))
                continue;


            TYPE _Entity = entity as TYPE;
            if (_Entity != null)
            {
                bool _bLoopContinue = _Action(_Entity, _Param);
                if (!_bLoopContinue)
                {
                    break;
                }
            }
        }
    }   

	/// <summary>
	/// Empties all entity bookkeeping, then the terrain grid.
	/// </summary>
	public void ClearListsAndGrid()
    {
        ClearEntityLists();
        CTerrainManager.Instance.ClearGrid();
    }

    /// <summary>
    /// OnDeInit runs only for live entities. Queued and marked entities are dropped without it, and
    /// the pending spawned entity is left alone.
    /// </summary>
    private void ClearEntityLists()
    {
        for (int i = 0; i < m_EntityList.Count; i++)
            m_EntityList[i].OnDeInit();

        m_EntityList.Clear();
        m_SpawnedEntities.Clear();
        m_DespawnedEntities.Clear();
        for (EExcavatableCategory category = EExcavatableCategory.Obstacles; category < EExcavatableCategory.NumCategories; ++category)
        {
            m_Excavatables[category].Clear();
        }
        m_Stationaries.Clear();

        m_MainBuilding = null;
        m_MissionBuilding = null;
        m_ExpansionZones.Clear();

        m_uidAllocator.Clear();
    }

    /// <summary>
    /// Reports the change as one stage up: a building now at stage 3 is reported as going from 2 to
    /// 3.
    /// </summary>
    public void OnNewStage( CEntityBuilding _Building )
    {
		CPlayerManager.Instance.SetHarborValuesDirty();

        NotifyBuildingUpgraded( _Building, _Building.CurrentStage - 1, _Building.CurrentStage );
    }

    /// <summary>
    /// Returns the amount of the first row with the given type. Example: rows (A,5),(B,7) and type
    /// B give 7; a null table or a missing type gives -1.
    /// </summary>
    public static int GetResourceValue(CResourceTable _resources, CRTypes.EResourceType _type)
    {
        CDralaviaDebug.Log("CResourceTable " + _resources);
        if (_resources != null)
        {
            for (int i = 0; i < _resources.GetNumRows(); ++i)
            {
                var row = _resources.GetRow(i);
                if (row.type == _type)
                {
                    return row.amount;
                }
            }
        }
        return -1;
    }
}
