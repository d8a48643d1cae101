using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Game engine.  Basically globals for the game
/// </summary>
public class GameEngine : MonoBehaviour
{
    // Unity Standard Implementation of Singelton Pattern
    private static GameEngine m_Singleton;

    // Slagged (sketchy) way to determine if we are shutting down..optimization for not trying to instantiate singleton while
    // shutting down.
    public static bool s_bAppShuttingDown = false;

    public static bool s_bLevelLoading = false;

    /// <summary>
    /// set me to TRUE to display the debug menu in the game
    /// </summary>
    public static bool DEBUG_MENU_ACTIVE = false;

    static string CURRENT_VERSION = "1.0.6";

    public static string GetVersionString()
    {
        return CURRENT_VERSION;
    }

    //PUBLIC ACCESS TO THE SINGLETON, WHICH WILL NOT CREATE A NEW ONE IF ONE ALREADY EXISTS
    public static GameEngine Singleton
    {
        get
        {
            // The tag lookup runs only while no instance has registered itself in Awake. Its
            // result is not cached, so each such access repeats the search, and it never creates
            // an object.
            if (m_Singleton == null)
            {
                // Once OnApplicationQuit has set the shutdown flag, callers get null instead of a
                // scene search, so they must tolerate null.
                if (s_bAppShuttingDown)
                    return null;

                GameObject GE_object = GameObject.FindWithTag("GameEngine");
                if (GE_object)
                    return GE_object.GetComponent<GameEngine>();
            }
            return m_Singleton;
        }
    }

    /// <summary>
    /// Use this to get current level type:  LOADING, WORLD_MAP, or GAME_LEVEL
    /// </summary>
    /// <returns></returns>
    public static SceneType GetCurrentSceneType()
    {
        // Default to Loading scene, if there is no singleton
        if (m_Singleton == null)        // << NEVER CREATE IF NOT EXISTS, HENCE USE INTERNAL m_Singleton
        {
            // Reads m_Singleton directly so that asking for the scene type never triggers the tag
            // search in Singleton. With no engine yet, the answer is LOADING.
            return SceneType.LOADING;
        }

        // if there is no level data in scene
        if (m_Singleton.CurrentLevelData == null)
        {
            return SceneType.LOADING;
        }

        // definitely on world map if we are mapping to a world map state on the hud
        if (m_Singleton.CurrentLevelData.HUDStateForLevel == HUDState.HUD_WorldMap)
        {
            return SceneType.WORLD_MAP;
        }

        // Any level whose data maps to a HUD state other than the world map counts as a game
        // level.
        return SceneType.GAME_LEVEL;
    }

    // level data of the currently loaded scene
    private LevelData m_pCurrentLevelData;

    public LevelData CurrentLevelData
    {
        get
        {
            // only do this if the game is playing, and we've loaded a new level since last time
            if (Application.isPlaying == false || (m_bNewLevelLoaded == true && m_pCurrentLevelData == null))
            {
				// Find the level data in the current scene
				GameObject level = GameObject.FindGameObjectWithTag("GameLevel");
				if (level != null)
				{
					m_pCurrentLevelData = level.GetComponent<LevelData>();
	                // The flag is cleared only once the tagged object is found outside a level load
	                // (while loading, the old level's object can still be found), so the search is
	                // retried on each access until the new level's data exists.
	                m_bNewLevelLoaded = s_bLevelLoading;
				}
            }

            return m_pCurrentLevelData;
        }
    }

    public void ReleaseLevelData()
    {
        if (m_pCurrentLevelData != null)
        {
            // Clear runs before the reference is dropped. Afterwards the getter can find new data
            // only while m_bNewLevelLoaded is set.
            m_pCurrentLevelData.Clear();
            m_pCurrentLevelData = null;
        }
    }

    /// <summary>
    /// reference to the prefab for the ui master object
    /// </summary>
    public tk2dFontData m_EnglishFont_Regular;
    public tk2dFontData m_EnglishFont_Italics;
    public tk2dFontData m_RussianFont_Regular;
    public GameObject ui_master_prefab;

    public GameObject[] persistent_prefabs;

    public bool using_2d_pixel_scale = false;

    // should we show the hud?  or not 
    private bool m_bPaused = false;
    private bool m_bHUDDismissed = false;

    private float prev_timescale = 1;
    private List<MonoBehaviour> pausers = new List<MonoBehaviour>();
    private List<MonoBehaviour> hud_dismissers = new List<MonoBehaviour>();

    // How much does it cost to trigger a different weather effect?
    public int cost_of_weather_change = 5; // silk

    // How much does it cost to trigger a different time of day effect?
    public int cost_of_time_change = 5; // silk

    #region Physics
    #region Defined Constants
    // NOTE on the itch to change these values:
    // There are many functions throughout our code that rely on these defined values to work properly
    // Any attempt to adjust this value will need to be carefully mitigated against a range of scenarios.
    // Only do so if explicitly necessary.
    private float kMetersToPixels = 357;
    /// <summary>
    /// WorldScalar = 0.0019 * 357 = 0.6783. Every scaled getter below multiplies by it, so changing
    /// either constant rescales all of them together.
    /// </summary>
    private float kWorldScalar = 0.0019F;
    #endregion
    #region Speed (World Units per Second)
    /// <summary>
    /// These distances and speeds are unscaled; read them through the getters, which apply
    /// WorldScalar.
    /// </summary>
    private Vector2 kGravity = new Vector2(0.0f, -1000f);
    private float kDiscreteAirSpeedSlow = 950.0f;
    private float kDiscreteAirSpeedFast = 1300.0f;
    private float kMinSwipeSizeToAdjust = 5.0f;
    private float kThreadIgnoreCollisionDistance = 25.0f;
    private float kFindThreadDistance = 15.0f;
    private float kSpiderMinCrawlSpeed = 100.0f;
    private float kSpiderMaxCrawlSpeed = 450.0f;
    private float kSpiderWebAccelRate = 550.0f;
    private float kSpiderSwipeCrawlMaxSpeed = 600.0f;
    private float kSwipeForThreadNearDist = 120.0f;
    private float kCloseEnoughToEdgeForJump = 25.0f;
    private float kStillCloseEnoughToEdgeForJump = 40.0f;
    private float kCloseEnoughToEdgeForSilk = 30.0f;
    private float kCloseEnoughToWalkOntoWeb = 20.0f;
    private float kSpiderWalkAccelRate = 375.0f;
    private float kSpiderDecelRate = -1440.0f;
    private float kSpiderMaxWalkSpeed = 400.0f;
    private float kSilkMaxPerThread = 600.0f;
    private float kMinWebArea = 300.0f;
    private float kThreadEmbedMinOffset = 25.0f;
    private float kThreadEmbedMaxOffset = 50.0f;
    private float kThreadWebEmbedOffset = 1.0f;
    private float kVirtualThreadDistance = 100.0f;
    private float kVirtualThreadRejectDist = 150.0f;
    private float kRepulsionRadius_Spider = 350.0f;
    private float kRepulsionRadius_StuckInsect= 400.0f;
    private float kRepulsionRadius_Dragonfly = 400.0f;
    private float kRepulsionRadius_Ladybug = 250.0f;
    private float kRepulsionRadius_Max = 400.0f;
    #endregion
    #region Miscellaneous (Most Time)
    private float kInvalidateSwipeTimeOut = 0.1f;
    private float kConsistentSwipeAngle = 50.0f;
    #endregion
    #region Directional (Most Angle)
    private float kMinSwipeMagnitudeToJump = 30.0f;
    private float kMinSwipeMagnitudeToDash = 45.0f;
    #endregion

    #region Input
    #region Time (in seconds)
    private float kSpiderSwipeCrawlTime = 0.25f;
    private float kSingleClickThreshold = 0.25f;
    #endregion
    #region Dot Things
    private float kMaxTouchDrift = 60.0f;
    private float kSwipeToWalkMaxAngle = 175.0f;
    private float kSwipeForThreadAngle = 135.0f;
    private float kTouchTimeBeforeWalking = 0.1f;
    private float kTouchDotThresh = 0.01f;
    private float kTouchHoldUnblockTime = 0.5f;
    private float kTimeToWalkOffWeb = 0.3f;
    private float kTouchTooCloseToWalk = 30f;
    private float kSwipeDistForFastAir = 180;
    private float kMaxAngleBetweenThreads = 177.0f;
    private float kMaxAnchorGeomChecks = 10.0f;
    private float kThreadConnectMinAngle = 10.0f;
    private float kSlipperySlideAngle = 30.0f;
    private float kGrowWebPolyForRedundancy = 10.0f;
    private float kSlipperySurfaceBounceScalar = 150.0f;
    private float kDistanceToCheckBehindSpiderForMovingObjects = 15.0f;
    #endregion
    #endregion

    #region Constant Functions
    // Always multiply a supplied distance by this number to get correct behavior w.r.t. point size
    public float MetersToWorldSpace          { get { return kMetersToPixels; } }
    // Used to scale various things that are in pixels in the code.
    public float PixelsToWorldSpace         { get { return 1.0f; } }
    // Always multiply the end analog of any world image by this number
    public float WorldScalar                 { get { return (kWorldScalar * kMetersToPixels); } }
    // The properly scaled value for gravity
    public Vector2 Gravity
    {
        // Scaled on every read, so the default (0, -1000) reads back as (0, -678.3).
        get { return kGravity * WorldScalar; }
        // The setter stores the value unscaled. Assign in the same units as kGravity, or the
        // result gets scaled a second time on read.
        set { kGravity = value; }
    }
    // The riddle me this: what is the correct scale value for the speed of a spider in the air when it discretely turns based on a swipe
    public float DiscreteAirSpeedSlow              { get { return kDiscreteAirSpeedSlow * WorldScalar; } }
    /// <summary>
    /// 1300 * 0.6783 = 881.79, against 950 * 0.6783 = 644.385 for the slow speed.
    /// </summary>
    public float DiscreteAirSpeedFast              { get { return kDiscreteAirSpeedFast * WorldScalar; } }

    public float MinSwipeSizeToAdjust        { get { return kMinSwipeSizeToAdjust * WorldScalar; } }
    public float ThreadIgnoreCollisionDistance { get { return kThreadIgnoreCollisionDistance * WorldScalar; } }
    public float FindThreadDistance         { get { return kFindThreadDistance * WorldScalar; } }
    public float SpiderMinCrawlSpeed        { get { return kSpiderMinCrawlSpeed * WorldScalar; } }
    public float SpiderMaxCrawlSpeed        { get { return kSpiderMaxCrawlSpeed * WorldScalar; } }
    public float SpiderWebAccelRate         { get { return kSpiderWebAccelRate * WorldScalar; } }
    public float SpiderSwipeCrawlMaxSpeed   { get { return kSpiderSwipeCrawlMaxSpeed * WorldScalar; } }
    public float SwipeForThreadNearDist     { get { return kSwipeForThreadNearDist * WorldScalar; } }
    public float CloseEnoughToEdgeForJump   { get { return kCloseEnoughToEdgeForJump * WorldScalar; } }
    public float StillCloseEnoughToEdgeForJump { get { return kStillCloseEnoughToEdgeForJump * WorldScalar; } }
    public float CloseEnoughToEdgeForSilk   { get { return kCloseEnoughToEdgeForSilk * WorldScalar; } }
    public float CloseEnoughToWalkOntoWeb   { get { return kCloseEnoughToWalkOntoWeb * WorldScalar; } }
    public float SpiderWalkAccelRate        { get { return kSpiderWalkAccelRate * WorldScalar; } }
    /// <summary>
    /// The sign survives scaling: -1440 * 0.6783 = -976.752.
    /// </summary>
    public float SpiderDecelRate            { get { return kSpiderDecelRate * WorldScalar; } }
    public float SpiderMaxWalkSpeed         { get { return kSpiderMaxWalkSpeed * WorldScalar; } }
    public float SilkMaxPerThread           { get { return kSilkMaxPerThread * WorldScalar; } }
    /// <summary>
    /// An area, so it scales by the square of WorldScalar: 300 * 0.6783 * 0.6783 = about 138.03.
    /// </summary>
    public float MinWebArea                 { get { return kMinWebArea * WorldScalar * WorldScalar; } }
    public float ThreadEmbedMinOffset       { get { return kThreadEmbedMinOffset * WorldScalar; } }
    public float ThreadEmbedMaxOffset       { get { return kThreadEmbedMaxOffset * WorldScalar; } }
    public float ThreadWebEmbedOffset       { get { return kThreadWebEmbedOffset * WorldScalar ;} }
    public float VirtualThreadDistance      { get { return kVirtualThreadDistance * WorldScalar; } }
    public float VirtualThreadRejectDist    { get { return kVirtualThreadRejectDist * WorldScalar; } }
    public float RepulsionRadius_Spider         { get { return kRepulsionRadius_Spider * WorldScalar; } }
    public float RepulsionRadius_StuckInsect    { get { return kRepulsionRadius_StuckInsect * WorldScalar; } }
    public float RepulsionRadius_Dragonfly      { get { return kRepulsionRadius_Dragonfly * WorldScalar; } }
    public float RepulsionRadius_Ladybug        { get { return kRepulsionRadius_Ladybug * WorldScalar; } }
    public float RepulsionRadius_Max            { get { return kRepulsionRadius_Max * WorldScalar; } }

    /// <summary>
    /// Time, angle, swipe-magnitude and touch values from here on are returned unscaled. The
    /// exceptions are GrowWebPolyForRedundancy, SlipperySurfaceBounceScalar and
    /// DistanceToCheckBehindSpiderForMovingObjects, which use WorldScalar.
    /// </summary>
    public float InvalidateSwipeTimeOut     { get { return kInvalidateSwipeTimeOut; } }
    public float ConsistentSwipeAngle       { get { return kConsistentSwipeAngle; } }
    public float MinSwipeMagnitudeToJump    { get { return kMinSwipeMagnitudeToJump; } }
    public float MinSwipeMagnitudeToDash    { get { return kMinSwipeMagnitudeToDash; } }
    public float SpiderSwipeCrawlTime       { get { return kSpiderSwipeCrawlTime; } }
    public float SingleClickThreshold       { get { return kSingleClickThreshold; } }
    public float MaxTouchDrift              { get { return kMaxTouchDrift; } }
    public float SwipeToWalkMaxAngle        { get { return kSwipeToWalkMaxAngle; } }
    public float SwipeForThreadAngle        { get { return kSwipeForThreadAngle; } }
    public float TouchTimeBeforeWalking     { get { return kTouchTimeBeforeWalking; } }
    public float TouchDotThresh             { get { return kTouchDotThresh; } }
    public float TouchHoldUnblockTime       { get { return kTouchHoldUnblockTime; } }
    public float TimeToWalkOffWeb           { get { return kTimeToWalkOffWeb; } }
    public float TouchTooCloseToWalk        { get { return kTouchTooCloseToWalk; } }
    public float SwipeDistForFastAir        { get { return kSwipeDistForFastAir; } }
    public float MaxAngleBetweenThreads     { get { return kMaxAngleBetweenThreads; } }
    public float MaxAnchorGeomChecks        { get { return kMaxAnchorGeomChecks; } }
    public float ThreadConnectMinAngle      { get { return kThreadConnectMinAngle; } }
    public float SlipperySlideAngle         { get { return kSlipperySlideAngle; } }
    public float GrowWebPolyForRedundancy   { get { return kGrowWebPolyForRedundancy * WorldScalar; } }
    public float SlipperySurfaceBounceScalar { get { return kSlipperySurfaceBounceScalar * WorldScalar; } }
    public float DistanceToCheckBehindSpiderForMovingObjects
    {
        get { return kDistanceToCheckBehindSpiderForMovingObjects * WorldScalar; }
    }
    #endregion
    #endregion

    #region Standard Unity Fare

    /// <summary>
    /// flag to determine if we have just loaded a new level or not.
    /// </summary>
    private bool m_bNewLevelLoaded;

    /// <summary>
    /// AWAKE
    /// </summary>
    void Awake()
    {
        // Take care of self-ensuring singleton
        if (m_Singleton != null)
        {
            // A later engine destroys itself at once and returns before touching any static state,
            // so the first instance stays the only one.
            DestroyImmediate(gameObject);
            return;
        }

        m_Singleton = this;
        // The engine survives scene loads, which is why OnLevelWasLoaded has to resync level data
        // and pausing.
        DontDestroyOnLoad(gameObject);

        Debug.Log("*** GAME ENGINE AWAKE NOW ***");

        TextAsset asset = Resources.Load("Version.txt", typeof(TextAsset)) as TextAsset;
        // The build line is logged only when the Version text resource loads.
        if( asset )
        {
            string version = GetVersionString();
            string build = asset.text;

            Debug.Log( "SpiderROTSM / Version: " + version + " / Build: " + build );    
        }

        Debug.Log("---Device Unique ID (For Leaderboards):  " + Leaderboard.GetUniqueDeviceID());

        // MAKE SURE TIME STARTS FLOWING IN GAME
        Time.timeScale = 1.0f;

        // Initialize the flag that tells us a new level has been loaded.  Since game engine persists across levels
        // need to be in synch with current level we're playing.
        m_bNewLevelLoaded = true;

        Physics2D.maxTranslationSpeed = 1000f;

        GameObject ui_master = GameObject.FindGameObjectWithTag("UIMaster");
        

        // The UI master is spawned only when no object tagged "UIMaster" exists, so a second copy
        // is not made.
        if( ui_master == null )
        {
            Instantiate(ui_master_prefab);
        }

        InitPersistentPrefabs();

        // set this flag on low memory devices so textures appropriate to 2x are not loaded.
        if (MemoryStrategyManager.Singleton.IsLowMemoryDevice())
        {
            print("  *** USING 1X TEXTURES WHERE AVAILABLE ***");
            // Low-memory devices get the "1x" tk2d platform; every other device gets "2x".
            tk2dSystem.CurrentPlatform = "1x";
        }
        else
        {
            tk2dSystem.CurrentPlatform = "2x";
        }




        Application.targetFrameRate = 60;



        // disable sleep on device.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

    }

    /// <summary>
    /// Current Sim Time - this is just simple Unity Time IN GAMEPLAY
    /// </summary>
    public static float CurrentSimTime 
    {
        // Time.time is scaled time, so it stops advancing while SetGamePaused holds timeScale at
        // 0.
        get { return Time.time; }
    }

    /// <summary>
    /// START
    /// </summary>
    public void Start()
    {
        // Also run from OnLevelWasLoaded, so the in-game HUD is turned on for the first scene and
        // for each later one.
        CheckInGameHUDStatus();

        // create the social platform manager on startup
        InitSocialPlatformManager();

        ResetStartupPrefs();

        // The fixup runs only when a save session already exists.
        if (SaveManager.Singleton != null && SaveManager.Singleton.CurrentSession != null)
            SaveManager.Singleton.CurrentSession.FixupDeathsHeadPuzzleSolvedFlag();
    }

    /// <summary>
    /// Social platform manager for the current platform, created on start.
    /// VERY good to instantiate and handle this from GameObject rather than as a pure static, since many
    /// of our callbacks are coroutines (and don't work on a static class / pure singleton)
    /// </summary>
    public SocialPlatformManager CurrentSocialPlatform;

    public static bool FacebookInitialized
    {
        get { return m_isFacebookInitialized; }
    }
    private static bool m_isFacebookInitialized = false;



    private void InitSocialPlatformManager()
    {

        // iOS and any unlisted platform leave CurrentSocialPlatform null. That case is logged as
        // an error and InitOnStartup never runs, so users of CurrentSocialPlatform must null-check
        // it.
        switch (SwitchOnPlatform.GetCurrentPlatform())
        {
            #region iOS

            case SpiderPlatform.iOS:
                break;

            #endregion
            #region PC/Mac/Linux

            case SpiderPlatform.PCMacLinux:
                CurrentSocialPlatform = new SocialPlatformManager_Steam();
                break;

            #endregion
            #region Android

            case SpiderPlatform.Android:
                CurrentSocialPlatform = new SocialPlatformManager_GooglePlay();
                break;

            #endregion
            #region Sony

            case SpiderPlatform.PS4:
            case SpiderPlatform.PSVita:
                CurrentSocialPlatform = new SocialPlatformManager_Sony();
                break;

            #endregion
            #region Default

            default:
                break;

            #endregion
        }

        if (CurrentSocialPlatform == null)
        {
            Debug.LogError("SocialPlatformManager must be defined for every platform!");
        }
        else
        {
            CurrentSocialPlatform.InitOnStartup();
        }

    }   //  end   InitSocialPlatformManager


    /// <summary>
    /// Initialize persistent game objects on startup
    /// </summary>
	void InitPersistentPrefabs()
    {
        GameObject persistentPrefab_Root = GameObject.FindGameObjectWithTag("MasterPrefabsRoot");
        // Created on demand so persistent prefabs always have one tagged parent. Later calls find
        // it by tag instead of making another.
        if (persistentPrefab_Root == null)
        {
            persistentPrefab_Root = new GameObject();
            persistentPrefab_Root.name = "_MasterPrefabsRoot";
            persistentPrefab_Root.tag = "MasterPrefabsRoot";
            persistentPrefab_Root.AddComponent<MakePersistent>();
        }

        for (int index = 0; index < persistent_prefabs.Length; ++index)
        {
            GameObject gop_to_check = persistent_prefabs[index];
            // Empty slots in persistent_prefabs are skipped.
            if (gop_to_check == null)
            {
                continue;
            }

            // if the tag is set, then we can compare against the tag of the main object
            if (gop_to_check.tag != null && gop_to_check.tag != "Untagged" && GameObject.FindGameObjectWithTag(gop_to_check.tag) != null)
            {
                // A prefab whose tag matches an object already in the scene counts as present and
                // is not spawned again.
                continue;
            }

            // otherwise, we need to check the child object names
            bool bAlreadyExists = false;
            // Fallback check by exact name among the root's children.
            for (int child_index = 0; child_index < persistentPrefab_Root.transform.childCount; ++child_index)
            {
                GameObject test_gop = persistentPrefab_Root.transform.GetChild(child_index).gameObject;
                if (test_gop.name == gop_to_check.name)
                {
                    bAlreadyExists = true;
                    break;
                }
            }

            if (bAlreadyExists == false)
            {
                UnityEngine.Object new_object = Instantiate(gop_to_check);
                if (new_object != null)
                {
                    GameObject new_go = (GameObject)new_object;
                    // New instances are parented under the root, so they share its lifetime.
                    new_go.transform.parent = persistentPrefab_Root.transform;
                }
            }

        }




    }   //  end InitPersistentPrefabs

    /// <summary>
    /// RESET PREFERENCES
    /// </summary>
    void ResetStartupPrefs()
    {
        //reset cached values back to preference values
        ConditionsHaveChanged.ResetSavedConditions();
    }   //  end ResetStartupPrefs

    /// <summary>
    /// Sets the game paused.   GameEngine calls this so we slow down world, or can do what we need to do.  
    /// </summary>
    /// <param name="bPaused">If set to <c>true</c> b paused.</param>
    public void SetGamePaused( bool bPaused, MonoBehaviour pausing_actor )
    {
        if (bPaused == true)
        {
            if (m_bPaused == false)
            {
                // timeScale is captured only on the first pause. A nested pause would otherwise
                // save 0, and unpausing would leave time frozen.
                prev_timescale = Time.timeScale;
            }

            m_bPaused = true;
            Time.timeScale = 0;
            // Each call adds an entry, even for an actor already listed, so an actor that paused
            // twice must unpause twice.
            pausers.Add(pausing_actor);
        }
        else if (bPaused == false)
        {
            // Remove drops a single entry, and time resumes only when no pausers remain. Unpausing
            // with an empty list still restores prev_timescale.
            pausers.Remove(pausing_actor);
            if (pausers.Count == 0)
            {
                m_bPaused = false;
                Time.timeScale = prev_timescale;
            }
        }
    }   //  end SetGamePaused

    public bool IsGamePaused()
    {
        return m_bPaused;
    }

    public void DismissHUD( bool bDismissed, MonoBehaviour dismissing_actor )
    {
        if( bDismissed == true )
        {
            if( m_bHUDDismissed == false )
            {
                // Only the first dismisser hides the HUD; later ones are just counted.
                m_bHUDDismissed = true;

                if (HUDManager.Singleton)
                {
                    HUDManager.Singleton.SetHUDState(HUDState.HUD_InGame_Hidden, false, false);
                }

            }
            // Same counting rule as pausing: one entry per call, and one removed per call.
            hud_dismissers.Add(dismissing_actor);
        }
        else if( bDismissed == false )
        {
            hud_dismissers.Remove(dismissing_actor);
            if( hud_dismissers.Count == 0 )
            {
                m_bHUDDismissed = false;

                if (HUDManager.Singleton)
                {
                    // The HUD returns to its earlier state only after the last dismisser leaves.
                    HUDManager.Singleton.ReturnToPreviousState();
                }

            }
        }
    }   //  end DismissHUD

    /// <summary>
    /// Flag to suggest we should show the game
    /// </summary>
    /// <returns><c>true</c> if we are not dismissed and the level itself should show HUD; otherwise, <c>false</c>.</returns>
    public bool ShouldShowHUD()
    {
        // Needs both the level's own setting and no active dismissers.
        return CurrentLevelData.ShouldShowHUD && m_bHUDDismissed == false;
    }

    /// <summary>
    /// CALLED WHEN UNITY FINISHES LOADING THE LEVEL!   Useful to call any functions that should be called on new level / scene load
    /// </summary>
    /// <param name="level">Level.</param>
    void OnLevelWasLoaded(int level)
    {
        s_bLevelLoading = false;

        m_bNewLevelLoaded = true;
        // Pausers destroyed with the old scene compare equal to null under Unity's object
        // equality. They are dropped, and index steps back so the element shifted into the gap is
        // not skipped.
        if( pausers.Count > 0 )
        {
            for( int index = 0; index < pausers.Count; ++index )
            {
                if( pausers[index] == null )
                {
                    pausers.RemoveAt(index);
                    index--;
                }
            }
        }

        if( pausers.Count == 0 )
        {
            m_bPaused = false;
            // With no live pausers left, time is forced to 1 rather than to prev_timescale.
            Time.timeScale = 1;
        }

        // See if we should show the in-game hud
        CheckInGameHUDStatus();
    }   //  end OnLevelWasLoaded


    // GLOBAL METHOD TO CHECK THE GUI STATUS AND DO ANY SWITCHING HERE
    void CheckInGameHUDStatus()
    {
        // Only a game level turns on the in-game HUD; loading scenes and the world map leave it as
        // it is.
        if (GetCurrentSceneType() == SceneType.GAME_LEVEL)
        {
            HUDManager.Singleton.ActivateInGameHUD();
        }
    }

    public static DateTime GetCurrentDateAndTime()
    {
        return System.DateTime.Now;
    }

    void FacebookInitCompleted()
    {
        m_isFacebookInitialized = true;
    }   //  end FacebookInitCompleted

    void FacebookOnHideUnity( bool isGameShown )
    {
    }   // end FacebookOnHideUnity

    void LateUpdate()
    {
    }   //  end LateUpdate

    #endregion

    #region An Interesting Way to Deal with Quits

    // Called when the app is quitting.  Simply trigger the
    // static flag to notify any listeners.
    void OnApplicationQuit()
    {
        // Notify anything to stop.
        s_bAppShuttingDown = true;
    }

    #endregion

    #region Some Ideas Surrounding Level Completion

    /// <summary>
    /// Notify that we're completed with level
    /// </summary>
	public static void NotifyLevelComplete(bool debugForceComplete = false)
    {

        // NOTIFY THE MODE!  CHECK RESULT BEFORE BEGINNING GAME LEVEL COMPLETE
        bool result = Singleton.CurrentLevelData.CurrentGameMode.NotifyLevelComplete();
        // The game mode decides whether the level counts as complete, and debugForceComplete
        // overrides a refusal. When neither holds, nothing is recorded or saved.
        if( result || debugForceComplete )
        {
            Singleton.CurrentLevelData.NotifyLevelComplete();

            {
                int scoreToSave = Singleton.CurrentLevelData.CurrentGameMode.FinalLevelScore;

                // CHECK IF HIGH SCORE - IF SO, SAVE IT!
                if (scoreToSave > 0)
                {
                    // Reached only with a positive score. A score of 0 or less skips the high
                    // score, last level and rank updates entirely.
                    SessionSaveData session = SaveManager.Singleton.CurrentSession;

                    string currentLevelName = Application.loadedLevelName;

                    // Determine what the condition ID index is
                    GameConditions GC = Singleton.GetComponent<GameConditions>();
                    // High scores are kept per level name and per condition index, so one level
                    // holds a separate best for each condition.
                    int gfcondition = GC.ConditionIDIndex;

                    // Check to see what the previous high score was
                    int high_score = session.HighScorePerLevel[currentLevelName][gfcondition];

                    // Save the maximum of the two scores
                    session.HighScorePerLevel[currentLevelName][gfcondition] = Mathf.Max(scoreToSave, high_score);

                    // Save Last Level Visited
                    session.LastLevelVisited = currentLevelName;



                    // updated possible new best rank for a level
                    int rank_to_compare_1 = (int) Singleton.CurrentLevelData.CurrentGameMode.LevelRank;
                    int rank_to_compare_2 = (int) session.BestRankPerLevel[currentLevelName];
                    // Ranks compare as their integer values, so the higher-numbered SocietyRank is
                    // kept.
                    session.BestRankPerLevel[currentLevelName] = (SocietyRank) Mathf.Max( rank_to_compare_1, rank_to_compare_2 );
                }

                // Forced completion skips metrics but still saves.
                if( !debugForceComplete )
                    Metrics.Singleton.NotifyLevelComplete();
                // SAVE WHEN COMPLETING LEVEL
                SaveManager.Singleton.SaveEverything();
            }

        }

    }   //  end NotifyLevelComplete


    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            // Data is saved each time the app goes to the background.
            SaveManager.Singleton.SaveEverything();
        }
        else
        {

            // On resume the language is rechecked, and on the world map the time and moon are read
            // again.
            Language.CheckLanguageUpToDate();

            // if the player was on the world map, check the time and the moon again
            if (GetCurrentSceneType() == SceneType.WORLD_MAP && TSLocationService.Singleton != null)
            {
                Debug.Log("RESUMING ON WORLD MAP --  check time and moon while coming back");
                TSLocationService.Singleton.InitTimeAndMoon_RespectTimeMachine(true);
            }
        }
    }

    /// <summary>
    /// Notifies the level aborted.   Used when we quit the game out of a level to save data.
    /// </summary>
    public static void NotifyLevelAborted()
    {
        // Only the game mode is null-checked; CurrentLevelData and the singletons used below must
        // exist here.
        if (Singleton.CurrentLevelData.CurrentGameMode != null)
            Singleton.CurrentLevelData.CurrentGameMode.NotifyLevelComplete();

        Singleton.CurrentLevelData.NotifyLevelComplete();
        Metrics.Singleton.NotifyLevelComplete();

        // Save Last Level Visited
        if (GetCurrentSceneType() == SceneType.GAME_LEVEL)
        {
            SessionSaveData session = SaveManager.Singleton.CurrentSession;
            // The last level is recorded only when leaving a game level, never the world map.
            session.LastLevelVisited = Application.loadedLevelName;
        }
        SaveManager.Singleton.SaveEverything();
    }

    #endregion

    public void ReceivedMemoryWarning(string param)
    {
        Debug.Log("SPIDER 2 / RECEIVED MEMORY WARNING");

        // Notify the plane manager
        GamePlaneManager gpm = this.gameObject.GetComponent<GamePlaneManager>();
        // The warning is forwarded only if a GamePlaneManager sits on the engine's own object.
        if (gpm)
        {
            gpm.NotifyMemoryWarningReceived();
        }

    }   //  end ReceivedMemoryWarning


}
