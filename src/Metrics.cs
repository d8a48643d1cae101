/*
 * Records gameplay statistics at three scopes at once: per level (in memory, emptied when a level
 * completes), per save-slot session (kept in the SaveManager session's Stats under a
 * session-prefixed key) and global (loaded per stat on first use, written back by Save). Notify
 * methods turn game events into TrackStat calls, and each TrackStat call writes the same value
 * into all three scopes. Stats are created lazily on first lookup, and the requested type picks
 * the object: float and int accumulate, bool overwrites, IntMax keeps the highest value. Design
 * events are also forwarded to GameAnalytics, including a device profile sent from Awake. Static
 * helpers go through Singleton, so Awake must have run first.
 */
using UnityEngine;
using System;                                                           //DateTime
using System.Collections.Generic;                                       //Dicts
using System.Xml.Serialization;
using GameAnalyticsSDK;

public class Metrics : MonoBehaviour {
    #region gamestat-strings

    #region level-based-stats
    /// <summary>
    /// Stat IDs are used unchanged as level and global keys; session keys get the session's prefix
    /// in front.
    /// </summary>
    public const string STAT_LEVEL_CLEAR = "level_clear";
    public const string STAT_LEVEL_CLEAR_THIRTY_SECONDS = "level_clear_thirty_seconds";

    public const string STAT_NUM_WEBS = "num_webs";
    public const string STAT_NUM_WEBS_BROKEN = "num_broken_webs";

    public const string STAT_LEVEL_MAX_MULTIPLIERS = "level_max_multipliers";

    public const string STAT_MULTIPLIER_WEB = "multiplier_web";
    public const string STAT_MULTIPLIER_TIMER = "multiplier_timer";

    public const string STAT_ALL_BUGS_CAUGHT_NONE_EATEN = "all_bugs_caught_none_eaten";

    public const string STAT_INSECT_EATEN_AT_MIDNIGHT = "insect_eaten_at_midnight";
    
    public const string STAT_COOP_HIGH_FIVES = "coop_high_fives";
    public const string STAT_COOP_JUGGLERS = "coop_jugglers";
    
    public const string STAT_BUG_BOUNCE_JUNEBUG = "bug_bounce_junebug";
    public const string STAT_BUG_BOUNCE_CRICKET = "bug_bounce_cricket";
    public const string STAT_BUG_SAVIOR = "bug_savior";

    public const string STAT_BUG_SAVIOR_JUNEBUG = "bug_savior_junebug";

    public const string STAT_TACKLE_HIGHEST_COUNT = "tackle_highest_count";
    public const string STAT_NUM_BUGS_EATEN_ICTR = "num_bugs_eaten";

    /// <summary>
    /// Set by NotifyWebCreated only for webs with exactly that many sides, and cleared again by
    /// ClearAchievementMetricFlags.
    /// </summary>
    public const string STAT_CREATED_6_SIDED_WEB_FLAG = "created_6_sided_web";
    public const string STAT_CREATED_7_SIDED_WEB_FLAG = "created_7_sided_web";
    public const string STAT_CREATED_8_SIDED_WEB_FLAG = "created_8_sided_web";
    public const string STAT_CREATED_9_SIDED_WEB_FLAG = "created_9_sided_web";
    public const string STAT_CREATED_10_SIDED_WEB_FLAG = "created_10_sided_web";

    public const string STAT_HIGHEST_RANK_REACHED = "highest_rank_reached";
    #endregion
    #endregion


    /// <summary>
    /// Assigned in Awake; every static helper dereferences it, so calling one before any Metrics
    /// has awoken throws a null reference.
    /// </summary>
    private static Metrics m_Singleton = null;
    /// <summary>
    /// Level scope: never loaded or saved, and emptied by ResetLevelStats from Awake and
    /// NotifyLevelComplete.
    /// </summary>
    private Dictionary<string, GameStatistic> m_LevelStatistics = new Dictionary<string, GameStatistic>();
    /// <summary>
    /// Global scope: each entry is loaded when first created in GetGlobalStat and persisted only
    /// through Save.
    /// </summary>
    private Dictionary<string, GameStatistic> m_GlobalStatistics = new Dictionary<string, GameStatistic>();
    public static Metrics Singleton
    {
        get { return m_Singleton; }
        // Public setter; Awake overwrites it, so the most recently awoken Metrics is the one every
        // static call reaches.
        set { m_Singleton = value; }
    }

    void Awake()
    {
        Metrics.Singleton = this;
        ResetLevelStats();

        // The device profile is sent on every Awake, so each new Metrics instance sends it again.
        this.SendDeviceMetricsData();
    }

    public void ResetLevelStats()
    {
        // Only level stats are dropped; session and global stats keep accumulating.
        m_LevelStatistics.Clear();
    }
    void SetupStatistics(Dictionary<string, GameStatistic> statistics)
    {
    }

    public void Load()
    {
    }

    public void Save()
    {
        // Saves global stats only; level stats are never saved, and session stats are not saved
        // here.
        foreach (KeyValuePair<string, GameStatistic> pair in m_GlobalStatistics)
        {
            pair.Value.Save();
        }
    }

    /// <summary>
    /// Builds a tab-separated key/value dump of global, current-session and level stats, with
    /// session keys shown with their prefix. Needs SaveManager to have a current session.
    /// </summary>
    public string DebugPrint()
    {
        string statsString = "\nGLOBAL METRICS DATA\n";
        foreach (string key in m_GlobalStatistics.Keys)
        {
            GameStatistic statData = m_GlobalStatistics[key];
            statsString += key + "\t" + statData.GetData() + "\n";
        }
        statsString += "\nCURRENT SESSION STATS DATA\n";
        foreach (string key in SaveManager.Singleton.CurrentSession.Stats.Keys)
        {
            GameStatistic statData = SaveManager.Singleton.CurrentSession.Stats[key];
            statsString += key + "\t" + statData.GetData() + "\n";
        }

        // Level stats are flushed by NotifyLevelComplete after its checks have run.
        statsString += "\nLEVEL STATS DATA (will be flushed)\n";
        foreach (string key in m_LevelStatistics.Keys)
        {
            GameStatistic statData = m_LevelStatistics[key];
            statsString += key + "\t" + statData.GetData() + "\n";
        }

        return statsString;
    }

    public void NotifyLevelClear()
    {
        // Sets the flag true in all three scopes; CheckLevelCompleteStats reads the level copy.
        TrackStat(Metrics.STAT_LEVEL_CLEAR, true);
    }

    /// <summary>
    /// The check must come before the reset, because the reset discards the level flag the check
    /// reads.
    /// </summary>
    public void NotifyLevelComplete()
    {
        CheckLevelCompleteStats();
        ResetLevelStats();
    }

    /// <summary>
    /// Records the fast-clear flag only when the level's clear flag is set and LevelTime is at most
    /// 30.0, so 30.0 qualifies and 30.01 does not. GetLevelStatFlag creates a false flag when none
    /// exists, so a level with no clear records nothing.
    /// </summary>
    public void CheckLevelCompleteStats()
    {
        //Check level time and 
        if (GameEngine.Singleton.CurrentLevelData.LevelTime <= 30.0f &&
            GetLevelStatFlag(Metrics.STAT_LEVEL_CLEAR))
        {
            TrackStat(Metrics.STAT_LEVEL_CLEAR_THIRTY_SECONDS, true);
        }
    }

    /// <summary>
    /// Uses the null-returning lookups, so missing stats are not created. Global entries are never
    /// touched, so lifetime totals survive a clear.
    /// </summary>
    public void ClearStat(string stat_id)
    {
        GameStatistic levelStat = this.GetLevelStat(stat_id);
        GameStatistic sessionStat = this.GetSessionStat(stat_id);
        if (levelStat != null)
        {
            levelStat.Clear();
        }

        if (sessionStat != null)
        {
            sessionStat.Clear();
        }
    }

    /// <summary>
    /// Looks up or creates the stat as a counter in each scope, then adds data to each. Two calls
    /// with 1 leave the level and session values at 2 (from empty) and raise the loaded global
    /// total by 2. The level and global lookups return an existing entry of any type; only the
    /// session lookup logs a type mismatch.
    /// </summary>
    public void TrackStat(string stat_id, int data)
    {
        GameStatistic levelStat = this.GetLevelStat(stat_id, StatDataType.Integer);
        GameStatistic sessionStat = this.GetSessionStat(stat_id, StatDataType.Integer);
        GameStatistic globalStat = this.GetGlobalStat(stat_id, StatDataType.Integer);
        levelStat.SetData(data);
        sessionStat.SetData(data);
        globalStat.SetData(data);
    }
    /// <summary>
    /// Each scope keeps its own maximum. With level at 3 and session at 5, TrackStatMax(id, 4)
    /// leaves level at 4 and session at 5.
    /// </summary>
    public void TrackStatMax(string stat_id, int data)
    {
        GameStatistic levelStat = this.GetLevelStat(stat_id, StatDataType.IntMax);
        GameStatistic sessionStat = this.GetSessionStat(stat_id, StatDataType.IntMax);
        GameStatistic globalStat = this.GetGlobalStat(stat_id, StatDataType.IntMax);
        levelStat.SetData(data);
        sessionStat.SetData(data);
        globalStat.SetData(data);
    }
    /// <summary>
    /// Float values accumulate per scope, the same way the int counter does.
    /// </summary>
    public void TrackStat(string stat_id, float data)
    {
        GameStatistic levelStat = this.GetLevelStat(stat_id, StatDataType.Float);
        GameStatistic sessionStat = this.GetSessionStat(stat_id, StatDataType.Float);
        GameStatistic globalStat = this.GetGlobalStat(stat_id, StatDataType.Float);
        levelStat.SetData(data);
        sessionStat.SetData(data);
        globalStat.SetData(data);
    }
    /// <summary>
    /// Booleans overwrite, so passing false resets all three scopes; ClearAchievementMetricFlags
    /// relies on this.
    /// </summary>
    public void TrackStat(string stat_id, bool data)
    {
        GameStatistic levelStat    = this.GetLevelStat(stat_id, StatDataType.Boolean);
        GameStatistic sessionStat  = this.GetSessionStat(stat_id, StatDataType.Boolean);
        GameStatistic globalStat   = this.GetGlobalStat(stat_id, StatDataType.Boolean);
        levelStat.SetData(data);
        sessionStat.SetData(data);
        globalStat.SetData(data);
    }
    /// <summary>
    /// These getters create a missing stat, and Load it, in the current session, so reading an
    /// unseen ID returns its starting value and adds an entry. The type requested must match the
    /// stored type, or a mismatch error is logged.
    /// </summary>
    public int GetSessionStatData_Int(string stat_id)
    {
        int data = GetSessionStat(stat_id, StatDataType.Integer).IntData;
        return data;
    }
    public int GetSessionStatData_IntMax(string stat_id)
    {
        int data = GetSessionStat(stat_id, StatDataType.IntMax).IntData;
        return data;
    }
    public float GetSessionStatData_Float(string stat_id)
    {
        float data = GetSessionStat(stat_id, StatDataType.Float).FloatData;
        return data;
    }
    public bool GetSessionStatData_Bool(string stat_id)
    {
        bool data = GetSessionStat(stat_id, StatDataType.Boolean).BoolData;
        return data;
    }


    /// <summary>
    /// Only 6 to 10 sides set a shape flag; other counts fall through the switch and only update
    /// the counters below.
    /// </summary>
    public void NotifyWebCreated(float area, int num_sides)
    {
        switch (num_sides)
        {
            case 10:
                TrackStat(Metrics.STAT_CREATED_10_SIDED_WEB_FLAG, true);
                break;
            case 9:
                TrackStat(Metrics.STAT_CREATED_9_SIDED_WEB_FLAG, true);
                break;
            case 8:
                TrackStat(Metrics.STAT_CREATED_8_SIDED_WEB_FLAG, true);
                break;
            case 7:
                TrackStat(Metrics.STAT_CREATED_7_SIDED_WEB_FLAG, true);
                break;
            case 6:
                TrackStat(Metrics.STAT_CREATED_6_SIDED_WEB_FLAG, true);
                break;
        }

        TrackStat(STAT_NUM_WEBS, 1);

        
        // Per-side counter key built from the side count, for example 7 gives
        // "STAT_NUM_WEBS_7_SIDED". ClearAchievementMetricFlags clears only 3 to 12 sides, so
        // counters for other counts persist.
        string sides_statid = "STAT_NUM_WEBS_" + num_sides + "_SIDED";
        TrackStat(sides_statid, 1);
    }
    public void NotifyWebBroken()
    {
        TrackStat(STAT_NUM_WEBS_BROKEN, 1);
    }

    public void NotifySpiderHighFive()
    {
        TrackStat(STAT_COOP_HIGH_FIVES, 1);
    }
    /// <summary>
    /// Sets the flag when any spider has both its web and tackle multipliers equal to 5. The flag
    /// is never set false here, so it stays true until it is cleared elsewhere.
    /// </summary>
    public void NotifyMultiplierChange()
    {
        foreach (Spider spider in GameEngine.Singleton.CurrentLevelData.AllSpiders)
        {
            int web_multiplier = GameEngine.Singleton.CurrentLevelData.CurrentGameMode.GetCurrentWebMultiplier(spider);
            int tackle_multiplier = GameEngine.Singleton.CurrentLevelData.CurrentGameMode.GetCurrentTackleMultiplier(spider);
            if(web_multiplier == 5 &&
                tackle_multiplier == 5)
            {
                TrackStat(STAT_LEVEL_MAX_MULTIPLIERS, true);
            }
        }
    }
    /// <summary>
    /// The session count is read before TrackStat increments it, so the discovery event fires only
    /// while the current slot has 0 of this insect. The first eaten insect sends discovery and
    /// eaten events and leaves the count at 1; later ones send only the eaten event.
    /// </summary>
    public void NotifyInsectEaten(Insect insect)
    {
        string insect_eaten_statID = insect.InsectType.name_string_id + "_EATEN";
        GameStatistic stat = GetSessionStat(insect_eaten_statID, StatDataType.Integer);

        //Analytics check
        if (stat.IntData == 0)
        {
            SendEvent("InsectDiscovered:" + insect.InsectType.name_string_id);
        }
        Metrics.SendEvent("InsectEaten:" + insect.InsectType.name_string_id);
        TrackStat(insect_eaten_statID, 1);
        TrackStat(STAT_NUM_BUGS_EATEN_ICTR, 1);
        CheckTimeEaten();
        
        CheckTimeEaten();
    }
    public void NotifyInsectsTackled(Spider spider_tackling, List<Insect> insects_tackling)
    {
        // Records the size of the tackled list as a running maximum in each scope.
        TrackStatMax(STAT_TACKLE_HIGHEST_COUNT, insects_tackling.Count);
    }
    /// <summary>
    /// The cast yields null outside adventure mode, so this flag is only set in adventure mode. It
    /// also needs no thread left and the mode to report being close to death.
    /// </summary>
    public void NotifyInsectEatenByTackle(Insect insect, int thread_remaining)
    {
        GameMode_Adventure adventure_game = GameEngine.Singleton.CurrentLevelData.CurrentGameMode as GameMode_Adventure;
        if (thread_remaining <= 0 &&
            adventure_game != null &&
            adventure_game.IsCloseToDeath() == true)
        {
            print("TACKLING WHILE STARVING");
            TrackStat(STAT_BUG_SAVIOR, true);
        }
    }

    /// <summary>
    /// Matches only while the local clock reads 00:00, that is, any second of the first minute
    /// after midnight.
    /// </summary>
    public void CheckTimeEaten()
    {
        if (GameEngine.GetCurrentDateAndTime().Hour == 0 &&
            GameEngine.GetCurrentDateAndTime().Minute == 0)
        {
            TrackStat(STAT_INSECT_EATEN_AT_MIDNIGHT, true);
        }
    }

    #region HELPERS

    #region retrieve-data
    /// <summary>
    /// Reads from the current session slot and creates the counter there if it is missing.
    /// </summary>
    public static int GetNumInsectsEatenByType(InsectTypeData insect_type)
    {
        string insect_eaten_statID = insect_type.name_string_id + "_EATEN";
        return Metrics.Singleton.GetSessionStatData_Int(insect_eaten_statID);
    }
    /// <summary>
    /// Reads a specific slot through SaveManager.GetSessionForIndex, so counts can be shown for
    /// slots other than the current one; a missing counter is created in that slot.
    /// </summary>
    public static int GetNumInsectsEatenByTypeForSlot(int slot, InsectTypeData insect_type)
    {
        string insect_eaten_statID = insect_type.name_string_id + "_EATEN";
        int count =  Metrics.Singleton.GetSessionStat(slot, insect_eaten_statID, StatDataType.Integer).IntData;
        return count;
    }
    /// <summary>
    /// Level scope, so the result is 0 after each reset until insects are eaten again.
    /// </summary>
    public int GetNumInsectsEatenInLevel()
    {
        return GetLevelStat(Metrics.STAT_NUM_BUGS_EATEN_ICTR, StatDataType.Integer).IntData;
    }
    public int GetNumWebsInLevel()
    {
        return GetLevelStat(Metrics.STAT_NUM_WEBS, StatDataType.Integer).IntData;
    }

    #endregion
    #region tools


    /// <summary>
    /// SPECIAL: used for victory screens etc to clear some useful data that may need to sit around after the level ends!
    /// </summary>
    public void ClearAchievementMetricFlags()
    {
        //Basic Metrics
        TrackStat(STAT_LEVEL_MAX_MULTIPLIERS, false);
        // Boolean stats are reset with TrackStat(false), which writes false at level, session and
        // global scope and creates them if absent. The counters and shape flags below use
        // ClearStat instead, which affects only existing level and session entries and leaves
        // global values as they are.
        TrackStat(STAT_INSECT_EATEN_AT_MIDNIGHT, false);
        TrackStat(STAT_BUG_SAVIOR, false);
        TrackStat(Metrics.STAT_LEVEL_CLEAR_THIRTY_SECONDS, false);
        
        //Death things.
        TrackStat("DIED_DEFAULT", false);
        // Death flags are keyed by plain strings rather than the constants above.
        TrackStat("DIED_DROWNED", false);
        TrackStat("DIED_ELECTROCUTION", false);
        TrackStat("DIED_CRUSHED", false);
        TrackStat("DIED_ACID", false);
        TrackStat("DIED_FALLING", false);
        TrackStat("DIED_OLDAGE", false);

        //Do Web Metrics!
        for (int i = 3; i <= 12; i++)
        {
            // Uses the same key format as NotifyWebCreated, covering side counts 3 through 12.
            string sides_statid = "STAT_NUM_WEBS_" + i + "_SIDED";
            ClearStat(sides_statid);
        }

        //Web Perfect Shapes
        ClearStat(STAT_CREATED_6_SIDED_WEB_FLAG);
        ClearStat(STAT_CREATED_7_SIDED_WEB_FLAG);
        ClearStat(STAT_CREATED_8_SIDED_WEB_FLAG);
        ClearStat(STAT_CREATED_9_SIDED_WEB_FLAG);
        ClearStat(STAT_CREATED_10_SIDED_WEB_FLAG);

        //Insect Things
        ClearStat(STAT_INSECT_EATEN_AT_MIDNIGHT);
        ClearStat(STAT_NUM_BUGS_EATEN_ICTR);

        //Clear Insect Eaten Stats...
        foreach (InsectTypeData type in InsectLibrary.Singleton.InsectTypes)
        {
            // Uses the same "_EATEN" suffix as NotifyInsectEaten, so every type listed in
            // InsectLibrary has its per-type count cleared.
            string insect_eaten_statID = type.name_string_id + "_EATEN";
            ClearStat(insect_eaten_statID);
        }

    }
    #endregion

    #endregion

    #region STAT MANAGMENT


    /// <summary>
    /// On first access this creates a stat of the requested type and loads its stored value. Later
    /// calls return the existing entry without comparing types. A type outside the four cases adds
    /// nothing, so the final indexer throws KeyNotFoundException.
    /// </summary>
    public GameStatistic GetGlobalStat(string stat_id, StatDataType stat_data_type)
    {
        if (!m_GlobalStatistics.ContainsKey(stat_id))
        {
            switch (stat_data_type)
            {
                case StatDataType.Float: m_GlobalStatistics.Add(stat_id, new FloatCounter(stat_id)); break;
                case StatDataType.Boolean: m_GlobalStatistics.Add(stat_id, new Flag(stat_id)); break;
                case StatDataType.Integer: m_GlobalStatistics.Add(stat_id, new IntCounter(stat_id)); break;
                case StatDataType.IntMax: m_GlobalStatistics.Add(stat_id, new IntMax(stat_id)); break;
            }
            m_GlobalStatistics[stat_id].Load();
        }
        
        return m_GlobalStatistics[stat_id];                        
    }
    /// <summary>
    /// The key is SessionPrefix plus stat_id, so the same ID stays separate in each slot, and the
    /// stat object carries the prefixed key. A stored stat of another type is still returned after
    /// the error is logged.
    /// </summary>
    private GameStatistic GetSessionStat(SessionSaveData sesh, string stat_id, StatDataType stat_data_type)
    {
        string full_stat_id = sesh.SessionPrefix + stat_id;
        if (!sesh.Stats.ContainsKey(full_stat_id))
        {
            switch (stat_data_type)
            {
                case StatDataType.Float: sesh.Stats.Add(full_stat_id, new FloatCounter(full_stat_id)); break;
                case StatDataType.Boolean: sesh.Stats.Add(full_stat_id, new Flag(full_stat_id)); break;
                case StatDataType.Integer: sesh.Stats.Add(full_stat_id, new IntCounter(full_stat_id)); break;
                case StatDataType.IntMax: sesh.Stats.Add(full_stat_id, new IntMax(full_stat_id)); break;
            }
            sesh.Stats[full_stat_id].Load();
        }
        else
        {
            GameStatistic stat = sesh.Stats[full_stat_id];
            if(stat.GetDataType() != stat_data_type)
            {
                Debug.LogError("  GET SESSION STAT RETURNING A STAT WITH A DIFFERENT TYPE THAN REQUESTED! " + stat_id + " / requested type:  " + stat_data_type);
            }
        }

        return sesh.Stats[full_stat_id];
    }

    /// <summary>
    /// Resolves the slot's session before the shared lookup, so the stat is created in that slot
    /// rather than the current one.
    /// </summary>
    public GameStatistic GetSessionStat(int slot, string stat_id, StatDataType stat_data_type)
    {
        SessionSaveData sesh = SaveManager.Singleton.GetSessionForIndex(slot);
        return GetSessionStat(sesh, stat_id, stat_data_type);
    }


    public GameStatistic GetSessionStat(string stat_id, StatDataType stat_data_type)
    {
        SessionSaveData sesh = SaveManager.Singleton.CurrentSession;
        return GetSessionStat(sesh, stat_id, stat_data_type);        
    }
    /// <summary>
    /// Unlike the global and session scopes, nothing is loaded here; each level starts from fresh
    /// values.
    /// </summary>
    public GameStatistic GetLevelStat(string stat_id, StatDataType stat_data_type)
    {
        if (!m_LevelStatistics.ContainsKey(stat_id))
        {
            switch (stat_data_type)
            {
                case StatDataType.Float: m_LevelStatistics.Add(stat_id, new FloatCounter(stat_id)); break;
                case StatDataType.Boolean: m_LevelStatistics.Add(stat_id, new Flag(stat_id)); break;
                case StatDataType.Integer: m_LevelStatistics.Add(stat_id, new IntCounter(stat_id)); break;
                case StatDataType.IntMax : m_LevelStatistics.Add(stat_id, new IntMax(stat_id)); break;
            }
        }
        return m_LevelStatistics[stat_id];
    }
    /// <summary>
    /// Returns null instead of creating, which lets ClearStat skip stats that were never tracked.
    /// </summary>
    public GameStatistic GetLevelStat(string stat_id)
    {
        if (m_LevelStatistics.ContainsKey(stat_id))
        {
            return m_LevelStatistics[stat_id]; 
        }
        return null;
    }
    /// <summary>
    /// Applies the current session prefix just like the creating overload, so both overloads reach
    /// the same entry.
    /// </summary>
    public GameStatistic GetSessionStat(string stat_id)
    {
        SessionSaveData sesh = SaveManager.Singleton.CurrentSession;
        string full_id = sesh.SessionPrefix + stat_id;
        if (sesh.Stats.ContainsKey(full_id))
        {
            return sesh.Stats[full_id]; 
        }
        return null;
    }
    public GameStatistic GetGlobalStat(string stat_id)
    {
        if (m_GlobalStatistics.ContainsKey(stat_id))
        {
            return m_GlobalStatistics[stat_id];
        }
        return null;
    }


    /// <summary>
    /// These readers go through the creating lookups, so reading a missing flag adds a false Flag;
    /// the global reader also loads it from storage.
    /// </summary>
    public static bool GetLevelStatFlag(string stat_id)
    {
        GameStatistic stat = Metrics.Singleton.GetLevelStat(stat_id, StatDataType.Boolean);
        return stat.BoolData;
    }
    public static bool GetSessionStatFlag(string stat_id)
    {
        GameStatistic stat = Metrics.Singleton.GetSessionStat(stat_id, StatDataType.Boolean);
        return stat.BoolData;
    }
    public static bool GetGlobalStatFlag(string stat_id)
    {
        GameStatistic stat = Metrics.Singleton.GetGlobalStat(stat_id, StatDataType.Boolean);
        return stat.BoolData;
    }
    #endregion


    #region GameAnalytics

    /// <summary>
    /// Sends a design event to GA
    /// </summary>
    /// <param name="event_info"></param>
	public static void SendEvent(string event_info)
    {
        // Callers build the event ID as a colon-separated string, such as "InsectEaten:" followed
        // by the insect's name ID.
        GameAnalytics.NewDesignEvent(event_info);
    }

    /// <summary>
    ///  Sends event with single float to GA
    /// </summary>
    /// <param name="event_info"></param>
    /// <param name="event_value"></param>
    public static void SendEvent(string event_info, float event_value)
    {   
        GameAnalytics.NewDesignEvent(event_info, event_value);   
    }

    /// <summary>
    /// Memory sizes are rounded down by integer division: a system memory of 8100 becomes 8064 (63
    /// × 128), and a graphics memory of 2047 becomes 2032 (127 × 16).
    /// </summary>
    private void SendDeviceMetricsData()
    {
        string stat_eventid = "DeviceInfo";
        Metrics.SendEvent(stat_eventid + ":" + "operatingSystem" + ":" + SystemInfo.operatingSystem);
        Metrics.SendEvent(stat_eventid + ":" + "processorType" + ":" + SystemInfo.processorType);
        Metrics.SendEvent(stat_eventid + ":" + "systemMemorySize" + ":" + (128 * (SystemInfo.systemMemorySize / 128)).ToString());
        Metrics.SendEvent(stat_eventid + ":" + "graphicsMemorySize" + ":" + (16 * (SystemInfo.graphicsMemorySize / 16)).ToString());
        Metrics.SendEvent(stat_eventid + ":" + "graphicsDeviceName" + ":" + SystemInfo.graphicsDeviceName);
        Metrics.SendEvent(stat_eventid + ":" + "graphicsDeviceVendor" + ":" + SystemInfo.graphicsDeviceVendor);
        Metrics.SendEvent(stat_eventid + ":" + "graphicsDeviceID" + ":" + SystemInfo.graphicsDeviceID.ToString());
        Metrics.SendEvent(stat_eventid + ":" + "graphicsDeviceVendorID" + ":" + SystemInfo.graphicsDeviceVendorID.ToString());
        Metrics.SendEvent(stat_eventid + ":" + "graphicsDeviceVersion"  + ":" + SystemInfo.graphicsDeviceVersion);
        Metrics.SendEvent(stat_eventid + ":" + "deviceModel" + ":" + SystemInfo.deviceModel);
        // The boolean is sent as "yes" or "no" so it fits the string event ID.
        Metrics.SendEvent(stat_eventid + ":" + "supportsLocationService" + ":" + ((SystemInfo.supportsLocationService) ? "yes" : "no"));

        Metrics.SendEvent(stat_eventid + ":" + "platform" + ":" + SwitchOnPlatform.GetCurrentPlatform().ToString());        
    }

    #endregion

}
