/*
 * A Unity entry component that configures the runtime and builds the game's manager stack from
 * Awake. StartApplication initialises localization, then adds the managers (mostly through the
 * master manager) in a fixed order, enables touch emulation in the editor, and adds the loading
 * screen logic. It also registers the component as a logic-manager listener. When the loading
 * screen logic reports STOP, the component stops listening and starts the loadup.
 */
using System.Diagnostics;
using HarborMaster;

using Debug = UnityEngine.Debug;
using Application = UnityEngine.Application;
using QualitySettings = UnityEngine.QualitySettings;
using File = System.IO.File;
using Directory = System.IO.Directory;
using UnityEngine;
using UnityEngine.UI;

[System.Reflection.Obfuscation(Exclude=true,ApplyToMembers=true)]
public class CGameInit : MonoBehaviour, ILogicManagerListener
{	
	// public settings
	public static int PlayerID = 0;			// this is only for the DEBUG panel
	
	private bool m_bAndroidObbDownloadStarted = false;
	private static float ANDROID_OBB_TRY_INTERVAL = 0.5f;
	private float m_fAndroidObbLastTry = float.MinValue;
	
	private CGlobalErrorHandler m_errorHandler;
	
	public CGameInit(){}
	
	protected void Awake()
	{
		// The default button-press and popup sound names are set first, before any manager or GUI
		// logic is created.
		CUGuiButtonData.SfxPressDefault	= "sfx_me_button_fwrd";
		CGuiLogicBase.SfxPopupDefault	= "sfx_hud_popup_info";
		
		// The game keeps running when unfocused, caps rendering at 30 frames per second and gives
		// background asset loading high priority.
		Application.runInBackground = true;
		Application.targetFrameRate = 30;
		Application.backgroundLoadingPriority = UnityEngine.ThreadPriority.High;
		
		// This keeps the screen from dimming or sleeping while the game runs.
		UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.NeverSleep;
		
		// XML is read in the binary form with hash rather than compressed, and these flags are set
		// before StartManager creates the static data manager.
		Dralavia.Xml.XmlDocument.LoadAsCompressed = false;
		Dralavia.Xml.XmlDocument.LoadAsBinary = true;
		Dralavia.Xml.XmlDocument.UseBinaryWithHash = true;
		
		// Only landscape is allowed: both landscape orientations may auto-rotate, and portrait
		// never does.
		UnityEngine.Screen.autorotateToLandscapeLeft = true;
	    UnityEngine.Screen.autorotateToLandscapeRight = true;
	    UnityEngine.Screen.autorotateToPortrait = false;
	    UnityEngine.Screen.autorotateToPortraitUpsideDown = false;
		UnityEngine.Screen.orientation = UnityEngine.ScreenOrientation.AutoRotation;
		
		StartApplication();
	}
	
	private void StartOBBDownload() {
	}
	
	protected virtual void Update() {
	}
	
	// start with application
	private void StartApplication() {
		// init the localization.
		InitLocalization();
		
		// init all pools if needed.
		InitPools();
		
		// add all managers
		StartManager();
		
		if (CDralaviaAppInfo.IsInEditor()) {
			// make sure that the touch emulator is activated in editor mode.
			CInputManager.Instance.DebugTouchEnabled = true;
		}
		
		// display the loading screen.
		CLogicManager.Instance.AddListener(this);
		// The listener is registered before the logic is added, so OnLogicAction can receive every
		// action of the loading screen.
		CLogicManager.Instance.AddLogic<CLoadingScreen>();
	}
	
	/// <summary>
	/// The logic manager calls this for each logic action while the listener is registered, and
	/// every action except the loading screen's STOP is ignored.
	/// </summary>
	public void OnLogicAction(CLogic _Logic, CLogicManager.EAction _Action)
	{
		// Loadup begins only once the loading screen logic has started, and listening ends at the
		// same time.
		if (_Logic is CLoadingScreen && _Action == CLogicManager.EAction.STOP) {
			// we can stop listening
			CLogicManager.Instance.RemoveListener(this);
			
			// the loading screen has displayed -> start loading the game now.
			CLoadupManager.Instance.BeginLoadup();
		}
	}
	
	/// <summary>
	/// Managers are created one after another, and several steps rely on that sequence. For
	/// example, ReadDataAfterEntityManager needs the entity manager just added, and the
	/// grid-changed binding at the end uses the pathfinding manager created earlier.
	/// </summary>
	protected void StartManager()
	{
		CInputManager inputManager = CDralaviaMasterManager.Instance.AddManager<CInputManager>("InputManager");
		inputManager.EnableRotate = false;
		
		CAudioManager audioManager = CDralaviaMasterManager.Instance.AddManager<CAudioManager>("AudioManager");
		
		// This flag is set before the GUI manager is added, so it is in place when that manager is
		// created.
		CGuiManager.PreventGuiScalingOnResolutionChange = true;
		CDralaviaMasterManager.Instance.AddManager<CGuiManager>("GuiManager");
		CDralaviaMasterManager.Instance.AddManager<CLogicManager>("LogicManager");
		// The global error handler is created and initialised once the GUI and logic managers
		// exist.
		m_errorHandler = new CGlobalErrorHandler();
		m_errorHandler.Init();
		
		// logic manager has to be available before loading the static data to retrieve our language file.
		CDralaviaMasterManager.Instance.AddManager<CLogicQueueManager>("LogicQueueManager");
		
		// The HTTP log manager is added only when backend services are enabled, and it logs to the
		// game services base URL.
		if (CRGlobals.BACKEND_SERVICES_ENABLED) {
			var httpLogManager = CDralaviaMasterManager.Instance.AddManager<Dralavia.Logging.CHTTPLogManager>("HTTPLogManager");
			Dralavia.Logging.CHTTPLogManager.Instance.loggingServiceURL = CRGlobals.GAME_SERVICES_BASEURL;
		}
		
		CDralaviaMasterManager.Instance.AddManager<CStaticDataManager>("StaticDataManager");
		CSlotFactory.Init();

		CDralaviaMasterManager.Instance.AddManager<COldHorseManager>("OldHorseManager");

		CDralaviaMasterManager.Instance.AddManager<CCharacterManager>("CharacterManager");
		CDralaviaMasterManager.Instance.AddManager<CDescriptionRegistry>("DescriptionRegistry");
			
		CDralaviaMasterManager.Instance.AddManager<CEntityFactory>("EntityFactory");
		
		CDralaviaMasterManager.Instance.AddManager<CEntityManager>("EntityManager");
		// Static data is read in two stages, and this second stage runs only after the entity
		// manager has been added.
		CStaticDataManager.Instance.ReadDataAfterEntityManager();
		
		CDralaviaMasterManager.Instance.AddManager<CStreetManager>("StreetManager");
		CDralaviaMasterManager.Instance.AddManager<CProductionManager>("ProductionManager");
		
		// The pathfinding manager is kept in a local so its grid-changed handler can be bound
		// after the remaining managers are added.
		CPathfindingManager pathfindingManager = CDralaviaMasterManager.Instance.AddManager<CPathfindingManager>("PathfindingManager");
		
		CDralaviaMasterManager.Instance.AddManager<Dralavia.Http.CHttpRequestManager2>("HttpRequestManager2");
		
		CDralaviaMasterManager.Instance.AddManager<CPreferencesManager>("PreferencesManager");
		CDralaviaMasterManager.Instance.AddManager<CHomeTownManager>("HomeTownManager");
		
		CDralaviaMasterManager.Instance.AddManager<CVisitManager>("VisitManager");
		CDralaviaMasterManager.Instance.AddManager<CPlayerManager>("PlayerManager");
		CDralaviaMasterManager.Instance.AddManager<CInventoryManager>("InventoryManager");
		CDralaviaMasterManager.Instance.AddManager<CGarageManager>("GarageManager");
		CDralaviaMasterManager.Instance.AddManager<CDeliveryManager>("DeliveryManager");
		
		// A few managers are added through their own static AddManager helpers instead of the
		// master manager call.
		CExternalInterfaceManager.AddManager();
		
		CBackendServicesManager.AddManager();
		CDralaviaMasterManager.Instance.AddManager<CUserInfoManager>("UserInfoManager");
		CFriendManager friendManager = CDralaviaMasterManager.Instance.AddManager<CFriendManager>("FriendManager");
		
		CDralaviaMasterManager.Instance.AddManager<CGameServiceManager>("GameServiceManager");
		
		CDralaviaMasterManager.Instance.AddManager<CKPIManager>("KPIManager");
		CDralaviaMasterManager.Instance.AddManager<CLoginDataManager>("LoginDataManager");

		CDralaviaMasterManager.Instance.AddManager<Dralavia.Plugins.Alvario.CSollafenManager>("SollafenManager");
		CDralaviaMasterManager.Instance.AddManager<Dralavia.Plugins.Alvario.CSollafenLinkAccountProcedureManager>("SollafenLinkAccountProcedureManager");
		
		CDralaviaMasterManager.Instance.AddManager<CNewsManager>("NewsManager");
		
		CDralaviaMasterManager.Instance.AddManager<CPremiumPackageManager>("PremiumPackageManager");
		
		CDralaviaMasterManager.Instance.AddManager<HorseFarm.Exhibitions.CExhibitionInventoryManager>("ExhibitionInventoryManager");
		CDralaviaMasterManager.Instance.AddManager<HorseFarm.Exhibitions.CExhibitionManager>("ExhibitionManager");
		
		CDralaviaMasterManager.Instance.AddManager<CQuestTriggers>("QuestTriggers");
		CDralaviaMasterManager.Instance.AddManager<CQuestManager>("QuestManager");
		
		CDralaviaMasterManager.Instance.AddManager<CAchievementManager>("AchievementManager");
		
		CDralaviaMasterManager.Instance.AddManager<CStatisticsManager>("StatisticsManager");
		
		CDralaviaMasterManager.Instance.AddManager<CTimerManager>("Timer Manager");
		CDralaviaMasterManager.Instance.AddManager<CTutorialManager>("Tutorial Manager");

		CDralaviaMasterManager.Instance.AddManager<Dralavia.Plugins.CMobileAppTrackingManager>("MobileAppTrackingManager");

		// bind the events...
		pathfindingManager.AddGridChangedHandler();
		
		// Payment setup runs only after every manager above has been added.
		CHMPaymentHandler.Instance.InitPayment();
		
		// init the HOTween asset
		Holoville.HOTween.HOTween.Init( /*useTimeScale*/ true );
		
		// The loadup manager is added last, and its BeginLoadup runs later from OnLogicAction,
		// once the loading screen logic stops.
		CDralaviaMasterManager.Instance.AddManager<CLoadupManager>("LoadupManager");
	}
	
	private void InitPools()
	{
	}
	
	/// <summary>
	/// StartApplication calls this before anything else, so the language manager exists ahead of
	/// every other manager.
	/// </summary>
	private void InitLocalization()
	{
		// Add the localization LanguageManager.
		var languageManager = CDralaviaMasterManager.Instance.AddManager<CLanguageManager>("LanguageManager");
		languageManager.Init();
	}
	
}
