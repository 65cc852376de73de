/*
 * Runs the "Terrain" game scene from loading through play, and switches between the player's own
 * harbor and a friend's harbor. OnStart spreads its setup over several frames with nested
 * CTimerManager waits: first the wish manager, then the render-shot helper, then bulk loading of
 * the GUI logics. When every GUI logic has started, the sign-in data is deserialized and updating
 * is turned on. OnUpdate then runs three tick counters in turn (restore own game, deserialization
 * done, hide loading screen); the last of these re-enables the core managers and hides the loading
 * screen. Visiting a friend first stores the own game with SerializeGame, then loads only the
 * visit parts of the foreign game. Returning restores the stored copy and restarts the same
 * counters.
 */
using Holoville.HOTween;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CGameLogic : CLogicBase
{
  /// <summary>
  /// Number of OnUpdate ticks in the loading-screen countdown: at 3 the next tick lowers it to 2
  /// and does nothing, at 1 it enables the core managers, and at 0 it hides the screen.
  /// </summary>
  public const int LOADING_SCREEN_HIDE_DELAY = 3;

  public const float ATMO_SEAGUL_INTERVAL_SECONDS = 240f;

  private CGameLogicParams m_params;

  private CLoadingScreen m_LoadingScreen;

  /// <summary>
  /// A value of -1 or 0 means idle, because OnUpdate only counts down while the value is above
  /// zero; it starts at LOADING_SCREEN_HIDE_DELAY in OnStart and after each visit, error or
  /// restore.
  /// </summary>
  private int m_ticksUntilHidingLoadingScreen = -1;

  /// <summary>
  /// Set to true the first time the hide countdown reaches 1, and never reset;
  /// OnDeserializeGameDone uses it to run the profile, friend-list and offline-progress steps only
  /// for the first load after sign-in.
  /// </summary>
  private bool m_bLoadupAfterSignInComplete;

  /// <summary>
  /// While false, OnUpdate only moves the loading bar for GUI loading; OnAllGuiLogicsStarted sets
  /// it to true, and after that the tick counters run.
  /// </summary>
  private bool m_bUpdatingEnabled;

  /// <summary>
  /// ReturnToOwnGame sets this to 2, so OnRestoreOwnGame runs on the second updating tick after it.
  /// </summary>
  private int m_ticksUntilOwnRestoreOwnGameBegins = -1;

  /// <summary>
  /// The deserialize methods set this to 1; OnUpdate lowers it only on a tick where no entity is
  /// still waiting to spawn, and then calls OnDeserializeGameDone.
  /// </summary>
  private int m_ticksUntilDeserializingGameDone = -1;

  /// <summary>
  /// The count of entities waiting to spawn, taken right after the entity manager has deserialized;
  /// it is the denominator for the 0.7 to 1.0 part of the loading bar.
  /// </summary>
  private int m_numEntitiesToSpawnTotal;

  /// <summary>
  /// Not null while a friend's harbor is being shown or requested; it is cleared on a request error
  /// and on restore.
  /// </summary>
  private HarborMaster.Friend m_curVisitedFriend;

  /// <summary>
  /// Copy of the own game, taken on the first foreign response while the own game is still loaded;
  /// OnRestoreOwnGame reads it and then sets it to null.
  /// </summary>
  private CSerializedEntityListContainer m_ownGameDuringVisit;

  private HarborMaster.CDailyLoginBonusData m_dailyLoginData = new HarborMaster.CDailyLoginBonusData();

  private GameObject[] m_gridDecorationObjects;

  /// <summary>
  /// OnGridChanged sets this and m_borderLeftBottomPos from the padded bounds of the flagged grid
  /// cells; InitCamera passes both to the camera.
  /// </summary>
  private Vector2 m_borderRightTopPos;

  private Vector2 m_borderLeftBottomPos;

  private CLogicsBulkLoader m_guiLogicsBulkLoader = new CLogicsBulkLoader();

  private CHorseRenderShotHelper m_HorseRenderShotHelper;

  private ParticleSystem m_DropParticle;

  /// <summary>
  /// Set at the end of OnStart and cleared in OnEnd.
  /// </summary>
  public static CGameLogic currentInstance;

  public bool LoadupAfterSignInComplete => m_bLoadupAfterSignInComplete;

  public bool updatingEnabled
  {
    get
    {
      return m_bUpdatingEnabled;
    }
    set
    {
      m_bUpdatingEnabled = value;
    }
  }

  public HarborMaster.CDailyLoginBonusData dailyLoginData => m_dailyLoginData;

  public CHorseRenderShotHelper HorseRenderShotHelper => m_HorseRenderShotHelper;

  /// <summary>
  /// Seconds since signInData.timeLastUpdate, counted against SDateTime.Now. The result is 0 when
  /// there are no params or sign-in data, when the stored time is not positive, or when the stored
  /// time is in the future. For example, a stored time 90 seconds ago gives 90.
  /// </summary>
  public int LastUpdateTimeInSeconds
  {
    get
    {
      int result = 0;
      if (m_params != null && m_params.signInData != null && m_params.signInData.timeLastUpdate > 0)
      {
        result = (SDateTime.Now() - new SDateTime(m_params.signInData.timeLastUpdate)).SecondsTotal;
        if (result < 0)
        {
          result = 0;
        }
      }
      return result;
    }
  }

  public CGameLogic()
  {
    // Sets the scene this logic belongs to.
    base.Scene = "Terrain";
  }

  /// <summary>
  /// Adds the GUI logics to the bulk loader; CCombinedGui gets params prepared by
  /// InitOpenInitialPreload. None of them load until the deferred chain in OnStart calls
  /// BeginLoading.
  /// </summary>
  public override void OnPostConstruct()
  {
    base.OnPostConstruct();
    m_guiLogicsBulkLoader.Add(typeof(CMainGUI));
    m_guiLogicsBulkLoader.Add(typeof(CForeignHarborGUI));
    m_guiLogicsBulkLoader.Add(typeof(CMessageHUD));
    m_guiLogicsBulkLoader.Add(typeof(CGuiQuestList));
    m_guiLogicsBulkLoader.Add(typeof(CGuiFriendList));
    m_guiLogicsBulkLoader.Add(typeof(CTutorialGUI));
    m_guiLogicsBulkLoader.Add(typeof(CQuickLinkHandler));
    m_guiLogicsBulkLoader.Add(typeof(CBuildingHUDConstruction));
    m_guiLogicsBulkLoader.Add(typeof(CBuildingHUDMove));
    m_guiLogicsBulkLoader.Add(typeof(CLevelupDialog));
    m_guiLogicsBulkLoader.Add(typeof(CFPLevelupDialog));
    CCombinedGuiParams args = new CCombinedGuiParams();
    args.InitOpenInitialPreload();
    m_guiLogicsBulkLoader.Add(typeof(CCombinedGui), args);
  }

  public override void OnParams(CLogicParams _Params)
  {
    base.OnParams(_Params);
    // The cast uses "as", so params of another type leave m_params null; LastUpdateTimeInSeconds
    // and OnAllGuiLogicsStarted check for this.
    m_params = (_Params as CGameLogicParams);
  }

  public override void OnStart()
  {
    CDralaviaStopWatch.Start("HFSTOP:CGameLogic::OnStart");
    base.OnStart();
    m_LoadingScreen = CLogicManager.Instance.GetLogic<CLoadingScreen>();
    // The countdown is primed here, but OnUpdate only runs it once m_bUpdatingEnabled is true,
    // which is after sign-in processing.
    m_ticksUntilHidingLoadingScreen = LOADING_SCREEN_HIDE_DELAY;
    CEntityStationary.EntityRootObject = GameObject.Find("Buildings");
    CEntityCharacterCore.EntityRootObject = GameObject.Find("Characters");
    CEntityExpansionZone.EntityRootObject = GameObject.Find("Zones");
    CDralaviaDebug.Assert(CEntityExpansionZone.EntityRootObject != null, "Zones Root Object is missing.");
    CHomeTownManager.Instance.GridFlagsChanged += OnGridChanged;
    CQuestManager.Instance.OnQuestEnded += OnQuestEnded;
    CPlayerManager.Instance.delegateHarborValuesChanged += OnHarborValuesChanged;
    CPremiumPackageManager.Instance.delegatePremiumPackagesAvailable += OnPremiumPackagesAvailable;
    // Quest updates, achievement updates and exhibition spawns stay off while loading;
    // OnLoadupAfterSignInComplete and OnDeserializeGameDone switch them back on.
    CQuestManager.Instance.SetQuestUpdatesEnabled(false);
    HarborMaster.CAchievementManager.Instance.SetAchievementUpdatesEnabled(false);
    HorseFarm.Exhibitions.CExhibitionManager.Instance.ExhibitionSpawnEnabled = false;
    // Uses the first ParticleSystem found in the scene as the drop effect for the PlayDropParticle
    // methods.
    m_DropParticle = GameObject.FindObjectOfType<ParticleSystem>();
    GameObject gameObject = GameObject.Find("Main Camera");
    CCamera.MainCamera = gameObject.GetComponent<Camera>();
    CCamera.MainCamera.near = -1000f;
    // InitTerrain must run before InitCamera: it calls OnGridChanged, which computes the border
    // positions that InitCamera passes to Activate.
    InitTerrain();
    InitCamera();
    m_LoadingScreen.SetProgressDebugText("Init WishManager");
    // Each step waits two updates before it runs and sets the loading-screen debug text for the
    // step after it. The order is wish manager, then render-shot helper, then GUI bulk loading.
    CTimerManager.Instance.AddWaitForUpdates(string.Empty, 2, delegate
    {
      CCharacterWishManager.Instance.InitializeWishManager();
      m_LoadingScreen.SetProgressDebugText("Init RenderShotHelper");
      CTimerManager.Instance.AddWaitForUpdates(string.Empty, 2, delegate
      {
        InitRenderShotHelper();
        m_LoadingScreen.SetProgressDebugText("Loading GUIs");
        CTimerManager.Instance.AddWaitForUpdates(string.Empty, 2, delegate
        {
          m_guiLogicsBulkLoader.delegateAllLogicsStarted += OnAllGuiLogicsStarted;
          m_guiLogicsBulkLoader.delegateLogicStarted += OnSingleGuiLogicStarted;
          m_guiLogicsBulkLoader.BeginLoading();
        });
      });
    });
    // Assigned at once, before any of the deferred steps above have run.
    currentInstance = this;
    CDralaviaStopWatch.Stop("HFSTOP:CGameLogic::OnStart");
  }

  private void InitTerrain()
  {
    CTerrainManager.Instance.InitTerrain();
    CEntityManager.Instance.DeserializeGridFlags();
    CStreetManager.Instance.Init(CTerrain.TileMap);
    OnGridChanged();
  }

  private void InitCamera()
  {
    CDralaviaStopWatch.Start("HFSTOP:InitCamera");
    CInputManager.Instance.EnableScrolling = true;
    CInputManager.Instance.EnableZoom = true;
    CInputManager.Instance.ExclusiveClickOrScrolling = false;
    // Calls UnlockInput and UpdateInputLock repeatedly until the selection manager reports that
    // input is no longer disabled, so that scrolling and zooming work from the start.
    while (CSelectionManager.Instance.InputDisabled)
    {
      CSelectionManager.Instance.UnlockInput();
      CSelectionManager.Instance.UpdateInputLock();
    }
    CCamera2DSmooth.Instance.ActivatedScrolling = true;
    CCamera2DSmooth.Instance.ActivatedZoom = true;
    CCamera2DSmooth instance = CCamera2DSmooth.Instance;
    GameObject gameObject = GameObject.Find("Main Camera");
    CCamera.MainCamera = gameObject.GetComponent<Camera>();
    CCamera.MainCamera.near = -1000f;
    CDralaviaDebug.LogWarning($"m_borderLeftBottomPos : {m_borderLeftBottomPos} m_borderRightTopPos {m_borderRightTopPos}");
    // Zoom limits come from static data; MaxOrthoSize is also passed to Activate as the starting
    // size, and SetCameraOrthoSize(96) below then sets the size again.
    instance.SetManualOrthoSize(CStaticDataManager.Instance.GetInt("MinOrthoSize"), CStaticDataManager.Instance.GetInt("MaxOrthoSize"));
    instance.Activate(m_borderLeftBottomPos, m_borderRightTopPos, CameraType.OrthographicManualSize, CStaticDataManager.Instance.GetInt("MaxOrthoSize"), 2048);
    instance.ScrollingFreezeYActive = false;
    // Scrolling is projected onto the horizontal plane at height 1287.
    instance.ScrollingPlane = new Plane(new Vector3(0f, 1f, 0f), new Vector3(0f, 1287f, 0f));
    instance.SmoothScrollingEnabled = true;
    instance.ScrollStiffness = 5f;
    instance.Camera.transparencySortMode = TransparencySortMode.Orthographic;
    // Start view; ReturnToOwnGame moves the camera back to this same point.
    instance.SetCameraPosition(new Vector2(600f, 950f));
    UnityCameraExtensions.SetEnabledDralavia(instance.Camera, true);
    instance.SetCameraOrthoSize(96f);
    CDralaviaStopWatch.Stop("HFSTOP:InitCamera");
  }

  private void InitRenderShotHelper()
  {
    // Reuses a helper already in the scene; otherwise it instantiates the "RenderShot" resource.
    // If neither gives a CHorseRenderShotHelper, it throws a GameConfigException, which stops the
    // deferred startup chain.
    m_HorseRenderShotHelper = UnityEngine.Object.FindObjectOfType<CHorseRenderShotHelper>();
    if (m_HorseRenderShotHelper == null)
    {
      GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("RenderShot"));
      if (gameObject != null)
      {
        m_HorseRenderShotHelper = gameObject.GetComponent<CHorseRenderShotHelper>();
      }
    }
    if (m_HorseRenderShotHelper == null)
    {
      throw new GameConfigException("Cant Find or Instantiate CHorseRenderShotHelper !");
    }
  }

  /// <summary>
  /// Shows the type of each GUI logic in the loading-screen debug text as it starts.
  /// </summary>
  public void OnSingleGuiLogicStarted(CLogicsBulkLoader.CLogicLoadData _loadData)
  {
    m_LoadingScreen.SetProgressDebugText("gui started: " + _loadData.type);
  }

  public void OnAllGuiLogicsStarted()
  {
    CDralaviaDebug.Log("All GUI Logics ready.");
    // Unsubscribes both handlers and calls Deinit on the loader once everything has started.
    m_guiLogicsBulkLoader.delegateAllLogicsStarted -= OnAllGuiLogicsStarted;
    m_guiLogicsBulkLoader.delegateLogicStarted -= OnSingleGuiLogicStarted;
    m_guiLogicsBulkLoader.Deinit();
    m_LoadingScreen.SetProgressDebugText("Preload Main Shop Sprites.");
    CTimerManager.Instance.AddWaitForUpdates(string.Empty, 2, delegate
    {
      m_LoadingScreen.SetProgressDebugText("ProcessSignInData");
      CTimerManager.Instance.AddWaitForUpdates(string.Empty, 2, delegate
      {
        // With no sign-in data, nothing is deserialized and m_ticksUntilDeserializingGameDone
        // stays -1, so the hide countdown starts as soon as updating is enabled.
        if (m_params != null && m_params.signInData != null)
        {
          ProcessSignInData(m_params.signInData);
        }
        m_bUpdatingEnabled = true;
      });
    });
  }

  /// <summary>
  /// Unsubscribes the quest, harbor-value and premium-package handlers (the last two only when
  /// their manager still exists), stops the core managers, clears the entity root objects and the
  /// terrain, then clears the static references.
  /// </summary>
  public override void OnEnd()
  {
    CQuestManager.Instance.OnQuestEnded -= OnQuestEnded;
    if (CPlayerManager.Instance != null)
    {
      CPlayerManager.Instance.delegateHarborValuesChanged -= OnHarborValuesChanged;
    }
    if (CPremiumPackageManager.Instance != null)
    {
      CPremiumPackageManager.Instance.delegatePremiumPackagesAvailable -= OnPremiumPackagesAvailable;
    }
    SetUpdatingCoreManagersEnabled(false);
    CEntityStationary.EntityRootObject = null;
    CEntityCharacterCore.EntityRootObject = null;
    CEntityExpansionZone.EntityRootObject = null;
    CTerrainManager.Instance.DeInitTerrain();
    currentInstance = null;
    CCamera.MainCamera = null;
    base.OnEnd();
  }

  public override void OnUpdate()
  {
    // Runs every frame before anything else: manual scrolling is blocked whenever CHorseFarmCamera
    // does not allow it.
    CHorseFarmCamera.UpdateScrollAllow();
    CCamera2DSmooth.Instance.SetInputBlocked(InputBlockType.ManualScrollingOnly, !CHorseFarmCamera.IsScrollAllowed());
    base.OnUpdate();
    if (!m_bUpdatingEnabled)
    {
      if (m_guiLogicsBulkLoader.LoadingStarted() && !m_guiLogicsBulkLoader.AllFinished())
      {
        // GUI loading fills the 0.5 to 0.7 part of the bar; for example, GetPercentLoaded
        // returning 0.5 gives 0.6.
        m_LoadingScreen.Progress = 0.5f + m_guiLogicsBulkLoader.GetPercentLoaded() * 0.2f;
      }
    }
    else
    {
      // Only ReturnToOwnGame starts this counter; the restore runs when it reaches 0.
      if (m_ticksUntilOwnRestoreOwnGameBegins > 0)
      {
        m_ticksUntilOwnRestoreOwnGameBegins--;
        if (m_ticksUntilOwnRestoreOwnGameBegins == 0)
        {
          OnRestoreOwnGame();
        }
      }
      if (m_ticksUntilDeserializingGameDone > 0)
      {
        int numEntitiesWaitingForSpawn = CEntityManager.Instance.GetNumEntitiesWaitingForSpawn();
        if (numEntitiesWaitingForSpawn == 0)
        {
          m_ticksUntilDeserializingGameDone--;
          if (m_ticksUntilDeserializingGameDone == 0)
          {
            OnDeserializeGameDone();
          }
        }
        else
        {
          // Share of the recorded entities that have spawned. For example, a total of 40 with 10
          // still waiting gives 0.75, and a bar value of 0.7 + 0.225 = 0.925.
          float num = (float)(m_numEntitiesToSpawnTotal - numEntitiesWaitingForSpawn) / (float)m_numEntitiesToSpawnTotal;
          m_LoadingScreen.Progress = 0.7f + num * 0.3f;
        }
      }
      else if (m_ticksUntilHidingLoadingScreen > 0)
      {
        m_ticksUntilHidingLoadingScreen--;
        switch (m_ticksUntilHidingLoadingScreen)
        {
          case 0:
            m_LoadingScreen.Hide();
            break;
          // Case 2 does nothing; it only adds one tick between the end of deserialization and
          // re-enabling the managers.
          case 1:
            HarborMaster.CGameServiceManager.Instance.updatingEnabled = true;
            HarborMaster.CGameServiceManager.Instance.ResetFramesSinceLastSyncQueueChange();
            SetUpdatingCoreManagersEnabled(true);
            // The first time this case runs, the one-time sign-in follow-up runs. Later passes
            // (after a visit or a restore) only re-enable services.
            if (!m_bLoadupAfterSignInComplete)
            {
              m_bLoadupAfterSignInComplete = true;
              OnLoadupAfterSignInComplete();
            }
            // During a visit, help actions are set up only after the foreign entities have
            // spawned.
            if (m_curVisitedFriend != null)
            {
              CVisitManager.Instance.InitHelpActions();
              CVisitManager.Instance.CheckHelpActionLeft();
            }
            Resources.UnloadUnusedAssets();
            break;
        }
      }
    }
  }

  public override void PostUpdate()
  {
    base.PostUpdate();
    // The payment handler updates only when the countdown is not running, i.e. after the loading
    // screen has been hidden; it pauses again whenever a visit, error or restore resets the
    // counter.
    if (m_ticksUntilHidingLoadingScreen <= 0)
    {
      CHMPaymentHandler.Instance.Update();
    }
  }

  private void OnHarborValuesChanged(Dictionary<CRTypes.EHarborValue, float> _diffValues)
  {
  }

  private void OnPremiumPackagesAvailable()
  {
    // Packages are shown only once they are activated; otherwise OnQuestEnded shows them when the
    // activation quest ends.
    if (CPremiumPackageManager.Instance.IsPremiumPackagesActivated())
    {
      CPremiumPackageManager.Instance.ShowAvailablePackages();
    }
  }

  /// <summary>
  /// Records the sign-in data, sets the garage notification date from the last login time, and
  /// deserializes the saved game.
  /// </summary>
  private void ProcessSignInData(HarborMaster.CSignInData _data)
  {
    m_params.signInData = _data;
    HarborMaster.CGarageManager.Instance.UpdateLastNotificationDate(new SDateTime(_data.timeLastLogin));
    DeserializeGame(m_params.signInData.game);
  }

  /// <summary>
  /// Called from OnUpdate after every deserialization: the first load, a visit and a restore. The
  /// block below runs only on the first load, because the load-up flag is set only later, in the
  /// countdown.
  /// </summary>
  private void OnDeserializeGameDone()
  {
    if (!m_bLoadupAfterSignInComplete)
    {
      CMainGUI.Instance.SetProfilePic(CPreferencesManager.Instance.ProfilePicId);
      CGuiFriendList.Instance.SyncFPGui();
      CalculateOfflineProgress(m_params.signInData);
    }
    // Exhibitions spawn only in the own game, never in a visited harbor.
    HorseFarm.Exhibitions.CExhibitionManager.Instance.ExhibitionSpawnEnabled = !CEntityManager.Instance.isForeignGameLoaded;
    if (CMainGUI.Instance != null)
    {
      CMainGUI.Instance.OnPostDeserializedGameDone();
    }
    CEntityManager.Instance.OnPostDeserializedGameDone();
  }

  private void CalculateOfflineProgress(HarborMaster.CSignInData _signInData)
  {
    CPlayerManager.Instance.CalculateOfflineProgress(_signInData);
    HorseFarm.Exhibitions.CExhibitionManager.Instance.CalculateOfflineProgress(_signInData);
    CQuestManager.Instance.CalculateOfflineProgress(_signInData);
    CHomeTownManager.Instance.CalculateOfflineProgress(_signInData);
    CCharacterManager.Instance.CalculateOfflineProgress(_signInData);
  }

  public void VisitForeignGame(HarborMaster.Friend _friend)
  {
    CDralaviaDebug.Log("Visiting game of player: " + _friend.Id);
    // Visits are refused with a dialog until the tutorial is completed.
    if (CQuestManager.Instance != null && !CQuestManager.Instance.IsTutorialCompleted())
    {
      CDialogParams value = new CDialogParams("cannotVisitDuringTutorial", 10000, 10114);
      CLogicManager.Instance.AddLogic<CDialog>(value);
      return;
    }
    CleanupBeforeSwitchingGames();
    m_curVisitedFriend = _friend;
    CForeignHarborGUI.currentInstance.Configure(m_curVisitedFriend);
    // The loading bar starts and targets 0.5; the entity-spawn stage later moves it from 0.7 to
    // 1.0.
    m_LoadingScreen.Progress = 0.5f;
    m_LoadingScreen.TargetProgress = 0.5f;
    m_LoadingScreen.Show();
    SetUpdatingCoreManagersEnabled(false);
    // Both handlers remove both subscriptions when called, so exactly one response is handled per
    // request.
    HarborMaster.CGameServiceManager.Instance.delegateForeignHarborResponseReceived += OnForeignGameResponseReceived;
    HarborMaster.CGameServiceManager.Instance.delegateForeignHarborResponseError += OnForeignGameResponseError;
    HarborMaster.CGameServiceManager.Instance.RequestForeignGame(_friend.Id);
  }

  /// <summary>
  /// Shows the loading screen and stops the managers. The restore itself is deferred through
  /// m_ticksUntilOwnRestoreOwnGameBegins, so it only happens once OnUpdate is updating.
  /// </summary>
  public void ReturnToOwnGame()
  {
    CDralaviaDebug.Log("Prepare return to own game");
    CCamera2DSmooth.Instance.SetCameraPosition(new Vector2(600f, 950f));
    m_LoadingScreen.Progress = 0f;
    m_LoadingScreen.TargetProgress = 0.5f;
    m_LoadingScreen.Show();
    CleanupBeforeSwitchingGames();
    SetUpdatingCoreManagersEnabled(false);
    m_ticksUntilOwnRestoreOwnGameBegins = 2;
  }

  private void CleanupBeforeSwitchingGames()
  {
    CDralaviaDebug.Log("CleanupBeforeSwitchingGames");
    if (CEntityManager.Instance != null && CEntityManager.Instance.EditModeEnabled)
    {
      // If the entity still being placed in edit mode is the selected one, it is removed before
      // edit mode is turned off, so it is not left behind in either harbor.
      if (CEntityManager.Instance.SpawnedEntity != null && CSelectionManager.Instance.SelectedEntity == CEntityManager.Instance.SpawnedEntity)
      {
        CEntityManager.Instance.RemoveSelectedEntity();
      }
      CEntityManager.Instance.DisableEditMode();
    }
    CMainGUI.Instance.ClaimAllClaimIcons();
  }

  private void OnForeignGameResponseReceived(HarborMaster.CForeignHarborData _data)
  {
    HarborMaster.CGameServiceManager.Instance.delegateForeignHarborResponseReceived -= OnForeignGameResponseReceived;
    HarborMaster.CGameServiceManager.Instance.delegateForeignHarborResponseError -= OnForeignGameResponseError;
    CQuestManager.Instance.SetQuestUpdatesEnabled(false);
    HarborMaster.CAchievementManager.Instance.SetAchievementUpdatesEnabled(false);
    // The snapshot is taken only while the own game is loaded. When visiting from one friend to
    // another, the original own-game copy is kept.
    if (CEntityManager.Instance != null && !CEntityManager.Instance.isForeignGameLoaded)
    {
      m_ownGameDuringVisit = SerializeGame();
    }
    CHomeTownManager.Instance.excavatableSpawnEnabled = false;
    HorseFarm.Exhibitions.CExhibitionManager.Instance.ExhibitionSpawnEnabled = false;
    // Stops all HOTween tweens before the managers are cleared.
    global::Holoville.HOTween.HOTween.Kill();
    CHomeTownManager.Instance.Clear();
    CProductionManager.Instance.Clear();
    CProductionManager.Instance.serializationEnabled = false;
    COldHorseManager.Instance.Clear();
    CCharacterWishManager.Instance.Clear();
    CMainGUI.Instance.SetVisitModeEnabled(true);
    HarborMaster.CGameServiceManager.Instance.SetVisitModeEnabled(true);
    if (CEntityManager.Instance != null)
    {
      // The foreign flag is set before deserializing, so OnDeserializeGameDone sees a foreign game
      // and keeps exhibitions off.
      CEntityManager.Instance.isForeignGameLoaded = true;
    }
    DeserializeGameVisitPartsOnly(_data.game);
    if (CVisitManager.Instance != null)
    {
      CVisitManager.Instance.DeSerialize(_data.visitData, m_curVisitedFriend);
    }
    CMainGUI.Instance.ShowNumHelpActions(CVisitManager.Instance.numHelpActionsLeft, CVisitManager.Instance.maxNumHelpActions);
    // The hide countdown only continues after the foreign entities have finished spawning, because
    // that counter runs first in OnUpdate.
    m_ticksUntilHidingLoadingScreen = LOADING_SCREEN_HIDE_DELAY;
  }

  /// <summary>
  /// No manager was cleared on this path, so the own game is still in place. Restarting the
  /// countdown hides the loading screen and turns the managers back on at tick 1, and a dialog
  /// shows the error code.
  /// </summary>
  private void OnForeignGameResponseError(int _errorCode)
  {
    HarborMaster.CGameServiceManager.Instance.delegateForeignHarborResponseReceived -= OnForeignGameResponseReceived;
    HarborMaster.CGameServiceManager.Instance.delegateForeignHarborResponseError -= OnForeignGameResponseError;
    m_curVisitedFriend = null;
    m_ticksUntilHidingLoadingScreen = LOADING_SCREEN_HIDE_DELAY;
    CDialogParams cDialogParams = new CDialogParams("ForeignGameCouldNotBeLoaded", 11200, 11401);
    cDialogParams.DescriptionLocaParams = new object[1]
    {
      _errorCode
    };
    CLogicQueueManager.Instance.QueueLogic<CDialog>(cDialogParams);
  }

  private void OnRestoreOwnGame()
  {
    CDralaviaDebug.Log("Restoring own game.");
    COldHorseManager.Instance.Clear();
    CVisitManager.Instance.Clear();
    // The foreign flag is cleared before the snapshot is deserialized, so OnDeserializeGameDone
    // turns exhibitions on again.
    CEntityManager.Instance.isForeignGameLoaded = false;
    m_curVisitedFriend = null;
    CCharacterWishManager.Instance.InitializeWishManager();
    CPlayerManager.Instance.SetHarborValuesDirty();
    CQuestManager.Instance.SetQuestUpdatesEnabled(true);
    HarborMaster.CAchievementManager.Instance.SetAchievementUpdatesEnabled(true);
    DeserializeGameReturningFromVisit(m_ownGameDuringVisit);
    m_ownGameDuringVisit = null;
    CHomeTownManager.Instance.excavatableSpawnEnabled = true;
    CProductionManager.Instance.serializationEnabled = true;
    HorseFarm.Exhibitions.CExhibitionManager.Instance.ExhibitionSpawnEnabled = true;
    CMainGUI.Instance.SetVisitModeEnabled(false);
    HarborMaster.CGameServiceManager.Instance.SetVisitModeEnabled(false);
    // Game-service updating stays off until the countdown reaches 1, which sets it on again.
    HarborMaster.CGameServiceManager.Instance.updatingEnabled = false;
    CMainGUI.Instance.ClaimAllClaimIcons();
    m_ticksUntilHidingLoadingScreen = LOADING_SCREEN_HIDE_DELAY;
  }

  /// <summary>
  /// Runs once per logic lifetime, from the hide countdown. If the tutorial is still open, news and
  /// garage notifications are left to OnQuestEnded, which handles them when the last tutorial quest
  /// ends.
  /// </summary>
  private void OnLoadupAfterSignInComplete()
  {
    ProcessVisitsData();
    CPremiumPackageManager.Instance.RequestPackages();
    if (CQuestManager.Instance.IsTutorialCompleted())
    {
      CNewsManager.Instance.Activate();
      HarborMaster.CGarageManager.Instance.CheckForNewEntitiesAndNotify();
    }
    CPlayerManager.Instance.SetHarborValuesDirty();
    CQuestManager.Instance.SetQuestUpdatesEnabled(true);
    HarborMaster.CAchievementManager.Instance.SetAchievementUpdatesEnabled(true);
    CCharacterManager.Instance.OnLoadupAfterSignInComplete();
    HarborMaster.CGameServiceManager.Instance.SetPlayingModeEnabled();
    CHomeTownManager.Instance.excavatableSpawnEnabled = true;
  }

  private void ProcessDailyLoginBonus()
  {
    DetermineDailyLoginData();
    TriggerDailyLoginBonus();
  }

  private void DetermineDailyLoginData()
  {
    // Builds new data from the sign-in bonus level, with the bonus marked unavailable and zero
    // omitted days.
    m_dailyLoginData = new HarborMaster.CDailyLoginBonusData();
    m_dailyLoginData.bonusAvailable = false;
    m_dailyLoginData.currentBonusLevel = m_params.signInData.dailyLoginBonusLevel;
    m_dailyLoginData.numDaysOmitted = 0;
  }

  public void TriggerDailyLoginBonus()
  {
    // When a bonus is available, the quest is always added. The dialog text depends on the data:
    // level -1 uses text 500103, any omitted days use text 500100, and otherwise no dialog is
    // queued.
    if (m_dailyLoginData.bonusAvailable)
    {
      CDralaviaDebug.Log("New daily login bonus available. Level: " + m_dailyLoginData.currentBonusLevel + " Days omitted: " + m_dailyLoginData.numDaysOmitted);
      CQuestManager.Instance.CreateAndAddQuest(CRGlobals.DAILY_LOGIN_BONUS_QUEST_PREFAB_NAME);
      if (m_dailyLoginData.currentBonusLevel == -1)
      {
        CDailyLoginBonusDialogParams cDailyLoginBonusDialogParams = new CDailyLoginBonusDialogParams();
        cDailyLoginBonusDialogParams.DescriptionText = CDralaviaLocaManager.GetInstance().Get(500103);
        CLogicQueueManager.Instance.QueueLogic<CDailyLoginBonusDialog>(cDailyLoginBonusDialogParams);
      }
      else if (m_dailyLoginData.numDaysOmitted > 0)
      {
        CDailyLoginBonusDialogParams cDailyLoginBonusDialogParams2 = new CDailyLoginBonusDialogParams();
        cDailyLoginBonusDialogParams2.DescriptionText = CDralaviaLocaManager.GetInstance().Get(500100);
        CLogicQueueManager.Instance.QueueLogic<CDailyLoginBonusDialog>(cDailyLoginBonusDialogParams2);
      }
    }
  }

  private void ProcessEmailVerification()
  {
    // Anonymous users get nothing. With a verification URL, a yes/no dialog offers the reward and
    // "yes" opens the URL. Without a URL but with the bonus available, the reward is granted at
    // once, a KPI is logged, and an info dialog with animated claim icons is queued.
    if (!CUserInfoManager.Instance.IsAnonymous)
    {
      if (m_params.signInData.emailVerificationUrl != null)
      {
        CResourcesYesNoDialogParams cResourcesYesNoDialogParams = new CResourcesYesNoDialogParams();
        cResourcesYesNoDialogParams.titleText = CDralaviaLocaManager.GetInstance().Get(21300);
        cResourcesYesNoDialogParams.descText = CDralaviaLocaManager.GetInstance().Get(21301);
        cResourcesYesNoDialogParams.resources = CStaticDataManager.Instance.GetResources("EmailVerificationReward");
        cResourcesYesNoDialogParams.delegateDialogResult += OnStartEmailVerificationConfirmDialogResult;
        CLogicQueueManager.Instance.QueueLogic<CResourcesYesNoDialog>(cResourcesYesNoDialogParams);
      }
      else if (m_params.signInData.emailVerificationBonusAvailable)
      {
        CResourceTable resources = CStaticDataManager.Instance.GetResources("EmailVerificationReward");
        CPlayerManager.Instance.AdjustResourceAmount(resources, false, new HarborMaster.KPI.CResourceKPI(HarborMaster.KPI.EKPIReason.REASON_EVB_CLAIMED));
        CKPIManager.Instance.AddKPI(new HarborMaster.KPI.CSimpleKPI(HarborMaster.KPI.EKPIType.EVB_CLAIMED));
        CResourcesInfoDialogParams cResourcesInfoDialogParams = new CResourcesInfoDialogParams();
        cResourcesInfoDialogParams.titleText = CDralaviaLocaManager.GetInstance().Get(21300);
        cResourcesInfoDialogParams.descText = CDralaviaLocaManager.GetInstance().Get(21302);
        cResourcesInfoDialogParams.resourceItems = resources.GenerateResourceItems();
        cResourcesInfoDialogParams.bAnimateClaimIcons = true;
        cResourcesInfoDialogParams.delegateDialogResult += OnEmailVerificationCompletedDialogResult;
        CLogicQueueManager.Instance.QueueLogic<CResourcesInfoDialog>(cResourcesInfoDialogParams);
      }
    }
  }

  private void OnStartEmailVerificationConfirmDialogResult(CResourcesYesNoDialogResult _result)
  {
    if (_result.yesPressed)
    {
      HarborMaster.CExternalInterfaceManager.Instance.OpenUrl(m_params.signInData.emailVerificationUrl);
    }
  }

  private void OnEmailVerificationCompletedDialogResult(CResourcesInfoDialogResult _result)
  {
  }

  private void OnQuestEnded(CQuest _quest, bool _sucessfull)
  {
    // The ended quest's uid is compared with the premium-package activation quest and with the
    // last tutorial quest. The tutorial branch does the same news and garage steps that
    // OnLoadupAfterSignInComplete does for players who finished the tutorial earlier.
    if (_quest.uid == CPremiumPackageManager.Instance.GetPremiumPackagesActivationQuestId())
    {
      CPremiumPackageManager.Instance.ShowAvailablePackages();
    }
    if (_quest.uid == CQuestManager.Instance.GetLastTutorialQuestId())
    {
      CNewsManager.Instance.Activate();
      HarborMaster.CGarageManager.Instance.CheckForNewEntitiesAndNotify();
      // Tracking is sent only when the mobile app tracking plugin instance exists.
      if (Dralavia.Plugins.CMobileAppTrackingManager.Instance != null)
      {
        Dralavia.Plugins.CMobileAppTrackingManager.Instance.TrackEvent(Dralavia.Plugins.EMobileAppTrackingEvent.TutorialDone);
      }
    }
  }

  private void ProcessVisitsData()
  {
    CSerializedVisitsSummaryData visitsData = m_params.signInData.visitsData;
    // The visit dialog is queued only if at least one visitor id is present.
    if (visitsData.visitorPlayerIds.Count > 0)
    {
      CVisitInfoDialogParams cVisitInfoDialogParams = new CVisitInfoDialogParams();
      cVisitInfoDialogParams.visitsData = visitsData;
      CLogicQueueManager.Instance.QueueLogic<CVisitInfoDialog>(cVisitInfoDialogParams);
    }
  }

  /// <summary>
  /// Each manager singleton is null-checked and skipped when absent.
  /// </summary>
  private void SetUpdatingCoreManagersEnabled(bool _bEnabled)
  {
    CDralaviaDebug.Log("Set updating core managers enabled: " + _bEnabled);
    if (CEntityManager.Instance != null)
    {
      CEntityManager.Instance.UpdatingEnabled = _bEnabled;
    }
    if (CPlayerManager.Instance != null)
    {
      CPlayerManager.Instance.UpdatingEnabled = _bEnabled;
    }
    if (CHomeTownManager.Instance != null)
    {
      CHomeTownManager.Instance.UpdatingEnabled = _bEnabled;
    }
    if (CQuestManager.Instance != null)
    {
      CQuestManager.Instance.UpdatingEnabled = _bEnabled;
    }
    if (CQuestTriggers.Instance != null)
    {
      CQuestTriggers.Instance.UpdatingEnabled = _bEnabled;
    }
    if (CProductionManager.Instance != null)
    {
      CProductionManager.Instance.UpdatingEnabled = _bEnabled;
    }
    if (HarborMaster.CGarageManager.Instance != null)
    {
      HarborMaster.CGarageManager.Instance.UpdatingEnabled = _bEnabled;
    }
    if (COldHorseManager.Instance != null)
    {
      COldHorseManager.Instance.UpdatingEnabled = _bEnabled;
    }
  }

  /// <summary>
  /// Gathers each manager's serialized container into one container; this is the own-game copy kept
  /// during visits.
  /// </summary>
  public CSerializedEntityListContainer SerializeGame()
  {
    CSerializedEntityListContainer cSerializedEntityListContainer = new CSerializedEntityListContainer();
    cSerializedEntityListContainer.AddContainer(CPreferencesManager.Instance.Serialize());
    cSerializedEntityListContainer.AddContainer(CHomeTownManager.Instance.Serialize());
    cSerializedEntityListContainer.AddContainer(CPlayerManager.Instance.Serialize());
    cSerializedEntityListContainer.AddContainer(CEntityManager.Instance.Serialize());
    cSerializedEntityListContainer.AddContainer(CProductionManager.Instance.Serialize());
    cSerializedEntityListContainer.AddContainer(CStreetManager.Instance.Serialize());
    cSerializedEntityListContainer.AddContainer(CStatisticsManager.Instance.Serialize());
    cSerializedEntityListContainer.AddContainer(CQuestManager.Instance.Serialize());
    cSerializedEntityListContainer.AddContainer(CQuestTriggers.Instance.Serialize());
    cSerializedEntityListContainer.AddContainer(HarborMaster.CAchievementManager.Instance.Serialize());
    cSerializedEntityListContainer.AddContainer(CInventoryManager.Instance.Serialize());
    cSerializedEntityListContainer.AddContainer(HarborMaster.CGarageManager.Instance.Serialize());
    cSerializedEntityListContainer.AddContainer(COldHorseManager.Instance.Serialize());
    return cSerializedEntityListContainer;
  }

  private void DeserializeGame(CSerializedEntityListContainer _container)
  {
    // The non-entity managers are read first in one frame. Entities follow two updates later, and
    // production and exhibition data are read only after the entity manager has deserialized.
    CPreferencesManager.Instance.OnDeSerialize(_container);
    CHomeTownManager.Instance.OnDeSerialize(_container);
    CPlayerManager.Instance.OnDeSerialize(_container);
    CStreetManager.Instance.OnDeSerialize(_container);
    CQuestManager.Instance.OnDeSerialize(_container);
    CQuestTriggers.Instance.OnDeSerialize(_container);
    HarborMaster.CAchievementManager.Instance.OnDeSerialize(_container);
    CInventoryManager.Instance.OnDeSerialize(_container);
    CStatisticsManager.Instance.OnDeSerialize(_container);
    HarborMaster.CGarageManager.Instance.OnDeSerialize(_container);
    COldHorseManager.Instance.OnDeSerialize(_container);
    CShopDataCache.GetInstance().DeSerializeNewUnlocks();
    m_LoadingScreen.SetProgressDebugText("deserializing EntityManager");
    CTimerManager.Instance.AddWaitForUpdates(string.Empty, 2, delegate
    {
      CEntityManager.Instance.OnDeSerialize(_container);
      // Setting the counter and the spawn total here starts the entity-spawn stage of the loading
      // bar in OnUpdate.
      m_ticksUntilDeserializingGameDone = 1;
      m_numEntitiesToSpawnTotal = CEntityManager.Instance.GetNumEntitiesWaitingForSpawn();
      CProductionManager.Instance.OnDeSerialize(_container);
      HorseFarm.Exhibitions.CExhibitionInventoryManager.Instance.OnDeSerialize(_container);
      HorseFarm.Exhibitions.CExhibitionManager.Instance.OnDeSerialize(_container);
    });
  }

  private void DeserializeGameVisitPartsOnly(CSerializedEntityListContainer _container)
  {
    // Only the town, entities and streets come from the foreign game. Production is cleared
    // instead, and the player, quest and inventory managers are not reloaded.
    CProductionManager.Instance.Clear();
    CHomeTownManager.Instance.OnDeSerialize(_container);
    CEntityManager.Instance.OnDeSerialize(_container);
    CStreetManager.Instance.OnDeSerialize(_container);
    m_ticksUntilDeserializingGameDone = 1;
    m_numEntitiesToSpawnTotal = CEntityManager.Instance.GetNumEntitiesWaitingForSpawn();
  }

  /// <summary>
  /// Reloads the parts replaced during a visit (town, entities, production, streets, old horses)
  /// from the stored copy, then starts the spawn counter.
  /// </summary>
  public void DeserializeGameReturningFromVisit(CSerializedEntityListContainer _container)
  {
    CHomeTownManager.Instance.OnDeSerialize(_container);
    CEntityManager.Instance.OnDeSerialize(_container);
    CProductionManager.Instance.OnDeSerialize(_container);
    CStreetManager.Instance.OnDeSerialize(_container);
    COldHorseManager.Instance.OnDeSerialize(_container);
    m_ticksUntilDeserializingGameDone = 1;
    m_numEntitiesToSpawnTotal = CEntityManager.Instance.GetNumEntitiesWaitingForSpawn();
  }

  private void OnGridChanged()
  {
    CDralaviaStopWatch.Start("HFSTOP:OnGridChanged");
    m_borderLeftBottomPos = new Vector2(-4000f, -4000f);
    m_borderRightTopPos = new Vector2(4000f, 4000f);
    CGrid grid = CTerrainManager.Instance.Terrain.Grid;
    tk2dTileMap tileMap = grid.TileMap;
    // The minimum starts at width+1, height+1 and the maximum at 0,0, so the first flagged cell
    // sets both. If no cell in the window is flagged, the corners stay at those values and are
    // still padded and applied.
    SGridPos lhs = new SGridPos(tileMap.width + 1, tileMap.height + 1);
    SGridPos lhs2 = new SGridPos(0, 0);
    SGridPos sGridPos = new SGridPos(0, 0);
    // Scans only the 64×64 window from 32 to 95 on each axis. It tracks the bounding box of
    // GridLevel1 cells and paints layer 2 with tile -1 on flagged cells and tile 110 on the rest.
    for (sGridPos.x = 32; sGridPos.x < 96; sGridPos.x++)
    {
      for (sGridPos.y = 32; sGridPos.y < 96; sGridPos.y++)
      {
        if (grid.IsFlagSet(sGridPos.x, sGridPos.y, CGrid.EMapFlags.GridLevel1))
        {
          if (sGridPos.x <= lhs.x)
          {
            lhs.x = sGridPos.x;
          }
          if (sGridPos.y <= lhs.y)
          {
            lhs.y = sGridPos.y;
          }
          if (sGridPos.x >= lhs2.x)
          {
            lhs2.x = sGridPos.x;
          }
          if (sGridPos.y >= lhs2.y)
          {
            lhs2.y = sGridPos.y;
          }
          tk2dRuntime.TileMap.TilePlacer.SplatTileEditor(tileMap, sGridPos.x, sGridPos.y, 2, -1, 0, false);
        }
        else
        {
          tk2dRuntime.TileMap.TilePlacer.SplatTileEditor(tileMap, sGridPos.x, sGridPos.y, 2, 110, 0, false);
        }
      }
    }
    // Commits the layer 2 edits to the tile map.
    tk2dRuntime.TileMap.TilePlacer.PostSync(tileMap, 2);
    // Pads the box by 20 cells in x and 10 in y. For example, flagged x 40..80 and y 50..70 become
    // x 20..100 and y 40..80.
    int num = 20;
    int num2 = 10;
    lhs.x -= num;
    lhs.y -= num2;
    lhs2.x += num;
    lhs2.y += num2;
    GameObject gameObject = GameObject.Find("BorderTop");
    GameObject gameObject2 = GameObject.Find("BorderBottom");
    gameObject.transform.position = tileMap.GetTileCenterPosition(lhs.x, lhs.y);
    gameObject2.transform.position = tileMap.GetTileCenterPosition(lhs2.x, lhs2.y);
    // The camera bounds use the x and z of the border objects' world positions: BorderTop holds
    // the padded minimum corner and BorderBottom the maximum.
    m_borderLeftBottomPos = new Vector2(gameObject.transform.position.x, gameObject.transform.position.z);
    m_borderRightTopPos = new Vector2(gameObject2.transform.position.x, gameObject2.transform.position.z);
    CCamera2DSmooth.Instance.SetCameraBounds(m_borderLeftBottomPos, m_borderRightTopPos);
    CDralaviaStopWatch.Stop("HFSTOP:OnGridChanged");
  }

  private void InitWater()
  {
    GameObject gameObject = GameObject.Find("WaterRoot");
    CDralaviaDebug.Assert(gameObject != null, "WaterRoot is missing!");
    string text = "Mobile Daylight Simple Water";
    GameObject gameObject2 = (GameObject)Resources.Load(text);
    CDralaviaDebug.Assert(gameObject2 != null, "Water Prefab could not be loaded: " + text);
    GameObject gameObject3 = UnityEngine.Object.Instantiate(gameObject2);
    CDralaviaDebug.Assert(gameObject3 != null, "Water Prefab could not be instantiated.");
    // Keeps the prefab's own position and reapplies it as a local offset under WaterRoot after
    // reparenting.
    Vector3 position = gameObject3.transform.position;
    gameObject3.transform.SetParent(gameObject.transform, worldPositionStays: false);
    gameObject3.transform.localPosition = position;
  }

  public void ApplyCheat(string _cheatCode)
  {
    CDralaviaDebug.LogError("TRY APPLY CHEAT: " + _cheatCode);
  }

  public void PlayDropParticleOnEntity(CEntity _entity)
  {
    // Nothing happens when no drop particle was found at start, or when the entity has no visual.
    if (m_DropParticle == null)
    {
      return;
    }
    if (_entity.Visual != null)
    {
      PlayDropParticleOnPosition(_entity.Visual.GetClaimPosition());
    }
  }

  public void PlayDropParticleOnPosition(Vector3 _vPos)
  {
    if (!(m_DropParticle == null))
    {
      // Clears existing particles before moving and replaying the single shared system, so each
      // call shows a new drop at the given position.
      m_DropParticle.Clear();
      m_DropParticle.transform.position = _vPos;
      m_DropParticle.Play();
    }
  }
}
