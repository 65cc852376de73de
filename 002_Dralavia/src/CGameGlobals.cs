/*
 * Central store of shared settings for the game: fixed constants for resolution, camera, layer
 * depth, performance, input and GUI timing, plus static fields that other code can change at
 * runtime. Derived values such as ArenaSize and screenAspectRatio are built from the numbers
 * defined here.
 */
using UnityEngine;
using Dralavia;

public class CGameGlobals
{
    public const bool DevVersion = true; // deactivate for release builds

    public const string CoreDefinition = "DRALAVIACore";

    public const string CannonCrackerDefinition = "IASCC";

    /// <summary>
    /// Unlike the consts around it, this and the other static fields are writable at runtime, so
    /// every reader sees whatever value was last assigned.
    /// </summary>
    public static bool BuildVersionDRALAVIA = true;

    //GUIScreenFactor
    public static float GUIScreenFactor = 1.0f;

    //GUITextFactor
    public static float GUITextFactor = 1.0f;

    //GameplayPointMinMax;
    public const float yTotalMax = 5.0f;
    /// <summary>
    /// Together with yTotalMax this spans 8 units, from -3 up to 5.
    /// </summary>
    public const float yTotalMin = -3.0f;

    //yTouchUpperBorder: Zwischenraum unten
    public const float yTouchBorder = 100.0f;

    /// <summary>
    /// Both the low and middle resolutions are given in landscape, with X larger than Y.
    /// </summary>
    public const uint ResolutionLowScreenX = 480; //HVGA 320 x 480
    public const uint ResolutionLowScreenY = 320;

    public const uint ResolutionMiddleScreenX = 1400; //Beliebiges Refernzgeraet (wird uebergangslos nahtlos bis zu diesem Wert skaliert)
    public const uint ResolutionMiddleScreenY = 1100;

    public const string QualityLevelMobileGood = "MobileGood";
    public const string QualityLevelMobileSimple = "MobileSimple";
    public const string QualityLevelMobileFast = "MobileFast";

    //CoordinateMapping
    public static float pixelPerUnit = 11.25f;

    //Pixel(paint.net) arenasize in pixels (HighResolution)
    public const float PixelXArena = 1928.5f;
    /// <summary>
    /// ArenaSize is computed once from these two values and pixelPerUnit when the class
    /// initializes, giving about 171.4 by 128.4 units; assigning pixelPerUnit later does not update
    /// it.
    /// </summary>
    public const float PixelYArena = 1444.0f;

    //Global variables needed for Resolution and coordinate management
    //(Normal)
    public static Vector2 ArenaSize = new Vector2(PixelXArena / pixelPerUnit, PixelYArena / pixelPerUnit);
    //Arenapos
    public static Vector2 ArenaPos = Vector2.zero;

    //Screenspecs
    public const float screenAspectRatioNormal = 1.3333334f; //(800/600=1,33333334)

    //frameUpdate
    public const float cameraZoomDeltaTimeMultiplicator = 500.0f;

    public static bool cameraSmoothOption = true;
    public static bool cameraYFix = false;

    //cameraOptions
    public const float OrthoSizeBorder = 1.0f;
    public const float cameraMaxZoom = 1.0f;
    public static float cameraOrthoSnapArea = 15.0f;
    public const float cameraSmoothZoomMultiplicator = 250.0f;
    public const float cameraSmoothZoomPositionMultiplicator = 400.0f;
    public const float cameraSmoothPositionMultiplicator = 300.0f;
    /// <summary>
    /// The foreground factor is above 1 and the background factor below 1, so the two parallax
    /// layers differ in speed by a factor of 11.
    /// </summary>
    public const float parallaxLayerSpeedRelationFg = 1.1f;
    public const float parallaxLayerSpeedRelationBg = 0.1f;
    /// <summary>
    /// The GUI depths (-10, -9, 9, 10) lie outside the gameplay range of -5 to 5. Foreground values
    /// are negative and background values positive, and new layers should keep that split.
    /// </summary>
    public const int DepthGUIForegroundLayer1 = -10;
    public const int DepthGUIForegroundLayer2 = -9;
    public const int DepthGUIBackgroundLayer1 = 9;
    public const int DepthGUIBackgroundLayer2 = 10;
    public const int DepthForegroundLayer1 = -5;
    public const int DepthForegroundLayer2 = -4;
    public const int DepthForegroundLayer3 = -3;
    public const int DepthBackgroundLayer1 = 3;
    public const int DepthBackgroundLayer2 = 4;
    public const int DepthBackgroundLayer3 = 5;

    //PerformanceManager
    public const float FpsTimerDefaultValue = 5.0f;
    /// <summary>
    /// FpsMinValue / FpsRefValue = 15 / 30 = 0.5 equals PerformanceIndexMin, and 30 / 30 = 1 equals
    /// PerformanceIndexRef.
    /// </summary>
    public const int FpsMinValue = 15;
    public const int FpsRefValue = 30;
    public const int FpsMaxValue = 60;
    public static float PerformanceIndexMin = 0.5f;
    public static float PerformanceIndexRef = 1.0f;
    /// <summary>
    /// Thresholds rise with effect priority (low 0, normal 0.33, high 0.5) and all stay within the
    /// 1.0 maximum.
    /// </summary>
    public const float EffectQualityMinValueLowPrioEffects = 0.0f;
    public const float EffectQualityMinValueNormalPrioEffects = 0.33f;
    public const float EffectQualityMinValueHighPrioEffects = 0.5f;
    public const float EffectQualityMaxValue = 1.0f;

    //Input Defines
    public const string InputDefinitionFire = "Fire1";


    //Input Desktop Browser
    public const string InputMouseScrollWheel = "Mouse ScrollWheel";
    /// <summary>
    /// Uses the same button name as InputDefinitionFire.
    /// </summary>
    public const string InputButtonClick = "Fire1";
    public const KeyCode KEY_BACK = KeyCode.Escape;

    //ScreenMove
    public static float InputTouchScrollCalcFaktor = 18.0f;

    //ScreenMove
    public static float InputAccelerationScrollCalcFaktor = 10.0f;

    //ScreenZoom
    public const float InputZoomCalcFaktor = 1000.0f;

    //ScreenRotate
    public const float InputRotateCalcFaktor = 25000.0f;

    //Browser-WheelZoom
    public const float InputZoomBrowserMultiplicator = 100.0f;

    //Browser-WheelRotatie
    public const float InputRotateBrowserMultiplicator = 100.0f;

    //Mouse-Scroll
    public const float InputScrollMinValue = 0.05f;
    public const float InputScrollAccelerationMinValue = 0.1f;
    public const float InputMouseScrollCalcFaktor = 1.0f;

    //TextOptions
    public static float GUIAliveTimeStdText = 3.0f;
    public static float GUIAliveTimeMovedText = 3.0f;

    public static float screenAspectRatio
    {
        get
        {
            // Divides the larger side by the smaller, so the result is at least 1 in either
            // orientation. For example, 1920 by 1080 and 1080 by 1920 both give about 1.78, and a
            // square screen gives 1.
            return (Screen.width > Screen.height) ?
                    (float)Screen.width / (float)Screen.height : (float)Screen.height / (float)Screen.width;
        }
    }

    /// <summary>
    /// These object names are static strings rather than consts, so they can be reassigned at
    /// runtime.
    /// </summary>
    public static string NameGameObjectDBManager = "DBManager";
    public static string NameGameObjectGuiManager = "GuiManager";
    public static string NameGameObjectSceneManager = "SceneManager";
    public static string NameGameObjectSceneInit = "SceneINIT";
    public static string NameGameObjectSceneControl = "SceneControl";
    public static string NameGameObjectSoundManager = "SoundManager";
    public static string NameGameObjectUserManager = "UserManager";
    public static string NameGameObjectDevManager = "DevManager";
    public static string NameGameObjectGameInit = "GameINIT";
    public static string NameGameObjectGameManager = "GameManager";
    public static string NameGameObjectInputManager = "InputManager";
    public static string sceneNameMenu = "Menu";

    /// <summary>
    /// The plugin IDs are consecutive, running from 101 to 103.
    /// </summary>
    public const int gatewayPluginID = 101;
    public const int gamePluginID = 102;
    public const int chatPluginID = 103;
}
