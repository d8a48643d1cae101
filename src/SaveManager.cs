/*
 * Owns persisted game data: one global profile plus three session slots. Loading fans out to the
 * arcade, skin, achievement and metrics components, and saving goes to those plus the location
 * service. Awake registers the first instance as the static singleton and loads everything,
 * migrating older save versions along the way. SaveEverything does nothing until LoadEverything
 * has run to its end. CurrentSession picks a slot through GlobalData.current_session_index, which
 * StartNewGame and LoadSessionSave set before switching scenes.
 */
using UnityEngine;

public class SaveManager : MonoBehaviour
{
  /// <summary>
  /// Written on every save; a stored value below 3 triggers migration in LoadEverything.
  /// </summary>
  const int SAVE_VERSION = 4;

  const int kNumSessions = 3;

  public int CurrentSaveVersion; // as saved in profile...for migration

  public GlobalSaveData GlobalData = new GlobalSaveData();

  #region Singleton
  static SaveManager s_pSingleton = null;
  bool bFirstLoadComplete = false;

  public static SaveManager Singleton {
    get {
      return s_pSingleton;
    }
  }
  /// <summary>
  /// Every entry is null until LoadEverything fills it, so CurrentSession and GetSessionForIndex
  /// need a finished load and an index from 0 to 2.
  /// </summary>
  SessionSaveData[] SessionData = new SessionSaveData[kNumSessions];
  public SessionSaveData CurrentSession {
    get {
        return SessionData[GlobalData.current_session_index];
    }
  }

  public SessionSaveData GetSessionForIndex(int index)
  {
    return SessionData[index];
  }

  void Awake()
  {
    // A second instance leaves the first as singleton and returns without loading.
    if (s_pSingleton != null)
    {
      print ( "  WARNING:  trying to create a second SaveManager??" );
      return;
    }
    s_pSingleton = this;

    LoadEverything();
  }

  #endregion Singleton

  [HideInInspector]
  public bool DEBUG_DontSaveOnQuit = false;

  public void OnApplicationQuit()
  {
    // With this debug switch on, quitting writes nothing.
    if (DEBUG_DontSaveOnQuit) return;
    SaveEverything();
  }

  /// <summary>
  /// The version is read first. GlobalData loads before migration because migrated scores are
  /// submitted into it. A missing SAVE_VERSION key defaults to the current version, so a fresh
  /// install skips migration.
  /// </summary>
  public void LoadEverything()
  {
    // get save version.
    CurrentSaveVersion = PreviewLabs.PlayerPrefs.GetInt("SAVE_VERSION", SAVE_VERSION);

    // first load the global save profile stuff.
    GlobalData.Load();

    // if old save version, we will manually move stuff to global save profile from local.
    if (CurrentSaveVersion < 2)
    {
      // Version 0 or 1 moves old scores and then clears them, version 2 only clears, and 3 or
      // higher does nothing.
      MoveLocalSaveDataToGlobalSaveData();
    }
    else if (CurrentSaveVersion < 3)
    {
      // delete all local data in newer versions of he game
      ClearLocalSaveData_PreSaveVersion_Two();
    }

    // load all sessions
    for (int i = 0; i < kNumSessions; ++i)
    {
      // New session objects replace the old ones on each call, so references taken before a reload
      // point at the replaced objects.
      SessionData[i] = new SessionSaveData();
      SessionData[i].SessionIndex = i;
      SessionData[i].Load();
    }

    ArcadeData pArcade = gameObject.GetComponent<ArcadeData>();
    pArcade.Load();

    SpiderSkinDatabase.Singleton.Load();

    BrasaVik.AchievementsManager pAchievements = gameObject.GetComponent<BrasaVik.AchievementsManager>();
    pAchievements.Load();

    Metrics pMetrics = gameObject.GetComponent<Metrics>();
    pMetrics.Load();

    // Set only after every component has loaded; if any step throws, it stays false and
    // SaveEverything stays a no-op.
    bFirstLoadComplete = true;
  }

  /// <summary>
  /// Deletes ten old score entries per level, per session, for every level in LevelList. For
  /// example, session 1, level file L, index 2 gives prefix S1_LOCAL_SCORE_DATA_LEVEL_L_IDX_2_, and
  /// appending _SCORE yields a key with a double underscore.
  /// </summary>
  void ClearLocalSaveData_PreSaveVersion_Two()
  {
    for (int nSessionIndex = 0; nSessionIndex < kNumSessions; ++nSessionIndex)
    {
      string prefix_nickname = "S" + nSessionIndex.ToString() + "_";

	    LevelList level_list = GameEngine.Singleton.GetComponent<LevelList>();
	    foreach (LevelListData level_data in level_list.levelListData)
	    {
		    string level_file_name = level_data.filename;
		    for (int i = 0; i < 10; ++i)
		    {
				  string key_nickname = string.Format("{0}LOCAL_SCORE_DATA_LEVEL_{1}_IDX_{2}_", prefix_nickname, level_file_name, i);
				  PreviewLabs.PlayerPrefs.DeleteKey(key_nickname + "_SCORE");
				  PreviewLabs.PlayerPrefs.DeleteKey(key_nickname + "_NAME");
				  PreviewLabs.PlayerPrefs.DeleteKey(key_nickname + "_GC_ID");
				  PreviewLabs.PlayerPrefs.DeleteKey(key_nickname + "_LEVEL_ID");
				  PreviewLabs.PlayerPrefs.DeleteKey(key_nickname + "_LEVEL_TIME");
				  PreviewLabs.PlayerPrefs.DeleteKey(key_nickname + "_LEVEL_PERCENTAGE_EATEN");
				  PreviewLabs.PlayerPrefs.DeleteKey(key_nickname + "_NUM_EATEN");
				  PreviewLabs.PlayerPrefs.DeleteKey(key_nickname + "_SOCRANK");
				  PreviewLabs.PlayerPrefs.DeleteKey(key_nickname + "_SESHID");
				  PreviewLabs.PlayerPrefs.DeleteKey(key_nickname + "_SUBMITTED_SCORE");
        }
	    }
    }
  }

  /// <summary>
  /// Copies each old per-session local score into GlobalData, then deletes the old keys. Absent
  /// fields read back as their defaults: score -1, empty name, rank 1, zeros elsewhere.
  /// </summary>
  void MoveLocalSaveDataToGlobalSaveData()
  {
      for (int nSessionIndex = 0; nSessionIndex < kNumSessions; ++nSessionIndex)
      {
	        string prefix_nickname = "S" + nSessionIndex.ToString() + "_";

	        LevelList level_list = GameEngine.Singleton.GetComponent<LevelList>();
	        foreach (LevelListData level_data in level_list.levelListData)
	        {
		        string level_file_name = level_data.filename;
		        for (int i = 0; i < 10; ++i)
		        {
			        string key_nickname = string.Format("{0}LOCAL_SCORE_DATA_LEVEL_{1}_IDX_{2}_", prefix_nickname, level_file_name, i);
			        int v_score = PreviewLabs.PlayerPrefs.GetInt(key_nickname + "_SCORE", -1);
			        string v_name = PreviewLabs.PlayerPrefs.GetString(key_nickname + "_NAME", string.Empty);
			        int v_condition_code = PreviewLabs.PlayerPrefs.GetInt(key_nickname + "_GC_ID", 0);
			        int v_level_id = PreviewLabs.PlayerPrefs.GetInt(key_nickname + "_LEVEL_ID", 0);
			        float v_level_time = PreviewLabs.PlayerPrefs.GetFloat(key_nickname + "_LEVEL_TIME", 0);
			        float v_level_percentage = PreviewLabs.PlayerPrefs.GetFloat(key_nickname + "_LEVEL_PERCENTAGE_EATEN", 0);
			        int v_num_eaten = PreviewLabs.PlayerPrefs.GetInt(key_nickname + "_NUM_EATEN", 0);
			        int v_socrank = PreviewLabs.PlayerPrefs.GetInt(key_nickname + "_SOCRANK", 1);
			        int v_session_id = PreviewLabs.PlayerPrefs.GetInt(key_nickname + "_SESHID", 0);
			        bool v_submitted = PreviewLabs.PlayerPrefs.GetBool(key_nickname + "_SUBMITTED_SCORE", false);

			        // v_score may be -1 if never submitted...
			        if (v_score > 0)
			        {
				        // Zero scores are dropped along with -1.
				        UIHighScoreData c_score = new UIHighScoreData();
				        c_score.player_name = v_name;
				        c_score.score = v_score;
				        c_score.society_rank = ((SocietyRank)v_socrank);
				        c_score.level_id = v_level_id;
				        c_score.time = v_level_time;
				        c_score.percentage_bugs_eaten = v_level_percentage;
				        c_score.num_bugs_eaten = v_num_eaten;
				        c_score.session_id = v_session_id;

				        // Old codes 0 to 3 map to clear day, clear night, rainy day and rainy
				        // night; any other code leaves the UIHighScoreData defaults.
				        switch (v_condition_code)
				        {
					        case 0:
						        c_score.condition_weather = Condition_Weather.CLEAR;
						        c_score.condition_time = Condition_Time.DAY;
						        break;
					        case 1:
						        c_score.condition_weather = Condition_Weather.CLEAR;
						        c_score.condition_time = Condition_Time.NIGHT;
						        break;
					        case 2:
						        c_score.condition_weather = Condition_Weather.RAINY;
						        c_score.condition_time = Condition_Time.DAY;
						        break;
					        case 3:
						        c_score.condition_weather = Condition_Weather.RAINY;
						        c_score.condition_time = Condition_Time.NIGHT;
						        break;
				        }

						// The old submitted flag travels with the score.
						GlobalData.SubmitLocalHighScore(c_score, v_submitted);
			        }
		        }
	        }
	    } // for session

      // Clearing after the copy means a second run finds nothing left to migrate.
      ClearLocalSaveData_PreSaveVersion_Two();
  }

  public void SaveEverything()
  {
    // DANGER :: do not call saveEverything()  if LoadEverything() didn't complete!!
    // it will save an empty profile to PlayerPrefs
    if (! bFirstLoadComplete) return;

    // Written before the components save, so the next load sees the current version and skips
    // migration.
    PreviewLabs.PlayerPrefs.SetInt("SAVE_VERSION", SAVE_VERSION);
    CurrentSaveVersion = SAVE_VERSION;
    
    GlobalData.Save();

    for (int i = 0; i < kNumSessions; ++i)
    {
      SessionData[i].Save();
    }

    TSLocationService.Singleton.Save();

    ArcadeData pArcade = gameObject.GetComponent<ArcadeData>();
    pArcade.Save();

    SpiderSkinDatabase.Singleton.Save();

    BrasaVik.AchievementsManager pAchievements = gameObject.GetComponent<BrasaVik.AchievementsManager>();
    pAchievements.Save();

    Metrics pMetrics = gameObject.GetComponent<Metrics>();
    pMetrics.Save();

    // Flush comes last, after every component has written its keys.
    PreviewLabs.PlayerPrefs.Flush();
  }

  public void DebugPrintEverything()
  {
    string debug_everything = GlobalData.DebugPrint();
    for (int i = 0; i < kNumSessions; ++i)
    {
      debug_everything += SessionData[i].DebugPrint();
    }
    debug_everything += TSLocationService.Singleton.DebugPrint();
    ArcadeData pArcade = gameObject.GetComponent<ArcadeData>();
    debug_everything += pArcade.DebugPrint();
    debug_everything += SpiderSkinDatabase.Singleton.DebugPrint();
    BrasaVik.AchievementsManager pAchievements = gameObject.GetComponent<BrasaVik.AchievementsManager>();
    debug_everything += pAchievements.DebugPrint();
    Metrics pMetrics = gameObject.GetComponent<Metrics>();
    debug_everything += pMetrics.DebugPrint();
    print(debug_everything);
  }

  /// <summary>
  /// Resets only the global profile and the three slots in memory; component data is untouched, and
  /// nothing is stored until the next save.
  /// </summary>
  public void ResetAllData()
  {
    GlobalData.ResetData();
    for (int i = 0; i < kNumSessions; ++i)
    {
      SessionData[i].ResetData();
    }
  }

  // call this plain and simple :)
  public void StartNewGame(int session_slot_index)
  {
    // Aborting first means the slot change and wipe happen with no level in progress.
    GameEngine.NotifyLevelAborted();

    GlobalData.current_session_index = session_slot_index;
    // Training data lives in the global profile, so starting a new game clears it for all slots.
    Singleton.GlobalData.ResetTrainingData();

    // CurrentSession now resolves to the new slot, so this wipes the chosen slot, not the one
    // played before.
    CurrentSession.ResetData();

    // The location service is told once the new slot is wiped, so no machine of the old game holds its conditions.
    TSLocationService.Singleton.NotifySessionChanged();
    HUDManager.Singleton.TransitionAndLoadLevel("CarriageHouse");
  }

  // call to load an existing save session
  public void LoadSessionSave(int session_slot_index)
  {
    // Same slot switch as StartNewGame, but with no reset; the world map loads instead of the
    // opening level.
    GameEngine.NotifyLevelAborted();

    GlobalData.current_session_index = session_slot_index;

    TSLocationService.Singleton.NotifySessionChanged();
    HUDManager.Singleton.TransitionAndLoadLevel("XX_WORLDMAP");
  }

  /// <summary>
  /// Writes the same two skins into all three slots, not only the current one.
  /// </summary>
  public void SetActiveSkinInAllSlots(SpiderSkinID skin_p1, SpiderSkinID skin_p2)
  {
    for (int i = 0; i < kNumSessions; ++i)
    {
      SessionData[i].SkinID_Player1 = skin_p1;
      SessionData[i].SkinID_Player2 = skin_p2;
    }
  }

  public int GetNumSessions()
  {
    return kNumSessions;
  }
}
