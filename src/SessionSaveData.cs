using System;
using System.Collections.Generic;

/// <summary>
/// One save slot: the player's name, progress, scores per level and condition, quest flags, skins
/// and statistics. Every key it saves under starts with SessionPrefix.
/// </summary>
public class SessionSaveData
{
    /// <summary>
    /// Values per level file name. A level not played yet reads as a fresh value, which is kept.
    /// </summary>
    public class LevelTable<T> : Dictionary<string, T>
    {
        private Func<T> m_NewValue;

        public LevelTable(Func<T> newValue)
        {
            m_NewValue = newValue;
        }

        public new T this[string level]
        {
            get
            {
                T value;
                if (!TryGetValue(level, out value))
                {
                    value = m_NewValue();
                    Add(level, value);
                }
                return value;
            }
            set
            {
                base[level] = value;
            }
        }
    }

    const int kNumConditions = 4;

    public int SessionIndex { get; set; }
    public string SessionPrefix { get { return "S" + SessionIndex + "_"; } }

    public string PlayerName { get; set; }
    public string LastLevelVisited { get; set; }

    /// <summary>
    /// Seconds played in this slot, added when a level or the world map is left.
    /// </summary>
    public float TotalGameTime { get; set; }
    public int HighestSubmittedScore { get; private set; }

    public SpiderSkinID SkinID_Player1 { get; set; }
    public SpiderSkinID SkinID_Player2 { get; set; }

    /// <summary>
    /// The time machine and the weather device, while on, show the opposite of the real time of day
    /// or weather.
    /// </summary>
    public bool TimeMachineActive;
    public bool WeatherDeviceActive;

    /// <summary>
    /// Best score per level and condition index (see GameConditions.ConditionIDIndex).
    /// </summary>
    public LevelTable<int[]> HighScorePerLevel = new LevelTable<int[]>(() => new int[kNumConditions]);
    public LevelTable<SocietyRank> BestRankPerLevel = new LevelTable<SocietyRank>(() => SocietyRank.RANK_0_UNRANKED);

    /// <summary>
    /// Filled by Metrics, keyed by SessionPrefix plus the stat id.
    /// </summary>
    public Dictionary<string, GameStatistic> Stats = new Dictionary<string, GameStatistic>();

    private HashSet<QuestFlag> m_QuestFlags = new HashSet<QuestFlag>();
    private string m_TastiestInsectID;
    private int m_TastiestInsectScore;

    public SessionSaveData()
    {
        ResetData();
    }

    #region FILE IO

    public void Load()
    {
        ResetData();
        string prefix = SessionPrefix;

        PlayerName = PreviewLabs.PlayerPrefs.GetString(prefix + "PlayerName", string.Empty);
        LastLevelVisited = PreviewLabs.PlayerPrefs.GetString(prefix + "LastLevelVisited", string.Empty);
        TotalGameTime = PreviewLabs.PlayerPrefs.GetFloat(prefix + "TotalGameTime", 0.0f);
        HighestSubmittedScore = PreviewLabs.PlayerPrefs.GetInt(prefix + "HighestSubmittedScore", 0);
        SkinID_Player1 = (SpiderSkinID)PreviewLabs.PlayerPrefs.GetInt(prefix + "SkinID_Player1", (int)SpiderSkinID.UNDEFINED);
        SkinID_Player2 = (SpiderSkinID)PreviewLabs.PlayerPrefs.GetInt(prefix + "SkinID_Player2", (int)SpiderSkinID.UNDEFINED);
        TimeMachineActive = PreviewLabs.PlayerPrefs.GetBool(prefix + "TimeMachineActive", false);
        WeatherDeviceActive = PreviewLabs.PlayerPrefs.GetBool(prefix + "WeatherDeviceActive", false);
        m_TastiestInsectID = PreviewLabs.PlayerPrefs.GetString(prefix + "TastiestInsectID", string.Empty);
        m_TastiestInsectScore = PreviewLabs.PlayerPrefs.GetInt(prefix + "TastiestInsectScore", 0);

        foreach (QuestFlag flag in Enum.GetValues(typeof(QuestFlag)))
        {
            if (PreviewLabs.PlayerPrefs.GetBool(prefix + "QUEST_" + flag, false))
            {
                m_QuestFlags.Add(flag);
            }
        }

        // "level:s0,s1,s2,s3;level:..." and "level:rank;level:rank;..."
        foreach (string entry in SplitList(PreviewLabs.PlayerPrefs.GetString(prefix + "HighScorePerLevel", string.Empty), ';'))
        {
            string[] level_scores = entry.Split(':');
            string[] scores = level_scores[1].Split(',');
            for (int i = 0; i < kNumConditions; ++i)
            {
                HighScorePerLevel[level_scores[0]][i] = int.Parse(scores[i]);
            }
        }
        foreach (string entry in SplitList(PreviewLabs.PlayerPrefs.GetString(prefix + "BestRankPerLevel", string.Empty), ';'))
        {
            string[] level_rank = entry.Split(':');
            BestRankPerLevel[level_rank[0]] = (SocietyRank)int.Parse(level_rank[1]);
        }

        // "stat_id:StatDataType,..." names the stats this slot has saved, so a reset can clear them all.
        foreach (string entry in SplitList(PreviewLabs.PlayerPrefs.GetString(prefix + "Stats", string.Empty), ','))
        {
            string[] id_type = entry.Split(':');
            GameStatistic stat = NewStat(id_type[0], (StatDataType)Enum.Parse(typeof(StatDataType), id_type[1]));
            stat.Load();
            Stats[id_type[0]] = stat;
        }
    }

    public void Save()
    {
        string prefix = SessionPrefix;

        PreviewLabs.PlayerPrefs.SetString(prefix + "PlayerName", PlayerName);
        PreviewLabs.PlayerPrefs.SetString(prefix + "LastLevelVisited", LastLevelVisited);
        PreviewLabs.PlayerPrefs.SetFloat(prefix + "TotalGameTime", TotalGameTime);
        PreviewLabs.PlayerPrefs.SetInt(prefix + "HighestSubmittedScore", HighestSubmittedScore);
        PreviewLabs.PlayerPrefs.SetInt(prefix + "SkinID_Player1", (int)SkinID_Player1);
        PreviewLabs.PlayerPrefs.SetInt(prefix + "SkinID_Player2", (int)SkinID_Player2);
        PreviewLabs.PlayerPrefs.SetBool(prefix + "TimeMachineActive", TimeMachineActive);
        PreviewLabs.PlayerPrefs.SetBool(prefix + "WeatherDeviceActive", WeatherDeviceActive);
        PreviewLabs.PlayerPrefs.SetString(prefix + "TastiestInsectID", m_TastiestInsectID);
        PreviewLabs.PlayerPrefs.SetInt(prefix + "TastiestInsectScore", m_TastiestInsectScore);

        foreach (QuestFlag flag in Enum.GetValues(typeof(QuestFlag)))
        {
            PreviewLabs.PlayerPrefs.SetBool(prefix + "QUEST_" + flag, m_QuestFlags.Contains(flag));
        }

        List<string> high_scores = new List<string>();
        foreach (KeyValuePair<string, int[]> pair in HighScorePerLevel)
        {
            high_scores.Add(pair.Key + ":" + string.Join(",", Array.ConvertAll(pair.Value, score => score.ToString())));
        }
        PreviewLabs.PlayerPrefs.SetString(prefix + "HighScorePerLevel", string.Join(";", high_scores.ToArray()));

        List<string> best_ranks = new List<string>();
        foreach (KeyValuePair<string, SocietyRank> pair in BestRankPerLevel)
        {
            best_ranks.Add(pair.Key + ":" + (int)pair.Value);
        }
        PreviewLabs.PlayerPrefs.SetString(prefix + "BestRankPerLevel", string.Join(";", best_ranks.ToArray()));

        List<string> stats = new List<string>();
        foreach (KeyValuePair<string, GameStatistic> pair in Stats)
        {
            pair.Value.Save();
            stats.Add(pair.Key + ":" + pair.Value.GetDataType());
        }
        PreviewLabs.PlayerPrefs.SetString(prefix + "Stats", string.Join(",", stats.ToArray()));
    }

    /// <summary>
    /// Empties the slot in memory only; storage keeps the old data until Save. Stats keep their
    /// entries at zero so that Save overwrites the stored values.
    /// </summary>
    public void ResetData()
    {
        PlayerName = string.Empty;
        LastLevelVisited = string.Empty;
        TotalGameTime = 0.0f;
        HighestSubmittedScore = 0;
        SkinID_Player1 = SpiderSkinID.UNDEFINED;
        SkinID_Player2 = SpiderSkinID.UNDEFINED;
        TimeMachineActive = false;
        WeatherDeviceActive = false;
        m_TastiestInsectID = string.Empty;
        m_TastiestInsectScore = 0;
        m_QuestFlags.Clear();
        HighScorePerLevel.Clear();
        BestRankPerLevel.Clear();

        foreach (GameStatistic stat in Stats.Values)
        {
            stat.Clear();
        }
    }

    public string DebugPrint()
    {
        string debug_str = "\nSESSION " + SessionIndex + " DATA\n";
        debug_str += "PlayerName\t" + PlayerName + "\n";
        debug_str += "LastLevelVisited\t" + LastLevelVisited + "\n";
        debug_str += "TotalGameTime\t" + TotalGameTime + "\n";
        debug_str += "HighestSubmittedScore\t" + HighestSubmittedScore + "\n";
        debug_str += "Skins\t" + SkinID_Player1 + " / " + SkinID_Player2 + "\n";
        debug_str += "TimeMachineActive\t" + TimeMachineActive + "\n";
        debug_str += "WeatherDeviceActive\t" + WeatherDeviceActive + "\n";
        debug_str += "TastiestInsect\t" + m_TastiestInsectID + " / " + m_TastiestInsectScore + "\n";
        foreach (QuestFlag flag in m_QuestFlags)
        {
            debug_str += "QuestFlag\t" + flag + "\n";
        }
        foreach (KeyValuePair<string, int[]> pair in HighScorePerLevel)
        {
            debug_str += "HighScore\t" + pair.Key + "\t" + string.Join(" / ", Array.ConvertAll(pair.Value, score => score.ToString())) + "\n";
        }
        foreach (KeyValuePair<string, SocietyRank> pair in BestRankPerLevel)
        {
            debug_str += "BestRank\t" + pair.Key + "\t" + pair.Value + "\n";
        }
        return debug_str;
    }

    #endregion

    #region PROGRESS

    /// <summary>
    /// A slot has started once time has been played in it, i.e. once its first level was left.
    /// </summary>
    public bool HasStartedGame()
    {
        return TotalGameTime > 0.0f;
    }

    /// <summary>
    /// Training is over once a level has been completed with a score.
    /// </summary>
    public bool HasFinishedTraining()
    {
        return GetTotalScore() > 0;
    }

    public bool GetQuestFlag(QuestFlag flag)
    {
        return m_QuestFlags.Contains(flag);
    }

    public void SetQuestFlag(QuestFlag flag, bool unlocked)
    {
        if (unlocked)
        {
            m_QuestFlags.Add(flag);
        }
        else
        {
            m_QuestFlags.Remove(flag);
        }
    }

    /// <summary>
    /// The well opens only after the other puzzles, so a solved well means the death's-head puzzle
    /// (the ship's wheel) was solved too, even if an older save lost that flag.
    /// </summary>
    public void FixupDeathsHeadPuzzleSolvedFlag()
    {
        if (GetQuestFlag(QuestFlag.PUZZLE_WELL_SOLVED))
        {
            SetQuestFlag(QuestFlag.PUZZLE_SHIPS_WHEEL_SOLVED, true);
        }
    }

    public bool IsAnyParadoxMachineActive()
    {
        return TimeMachineActive || WeatherDeviceActive;
    }

    #endregion

    #region SCORES

    public void UpdateTastiestInsect(Insect insect, int score)
    {
        if (score > m_TastiestInsectScore)
        {
            m_TastiestInsectScore = score;
            m_TastiestInsectID = insect.insect_type_id;
        }
    }

    /// <summary>
    /// The sum of the best scores of every level under every condition.
    /// </summary>
    public int GetTotalScore()
    {
        int total = 0;
        foreach (int[] scores in HighScorePerLevel.Values)
        {
            foreach (int score in scores)
            {
                total += score;
            }
        }
        return total;
    }

    public void NotifyTotalScoreSubmitted(int score)
    {
        HighestSubmittedScore = Math.Max(HighestSubmittedScore, score);
    }

    /// <summary>
    /// The condition whose best scores add up to the most; the first one on a tie.
    /// </summary>
    public void GetBestTotalConditions(out Condition_Time time, out Condition_Weather weather)
    {
        int best_index = 0;
        int best_total = -1;
        for (int i = 0; i < kNumConditions; ++i)
        {
            int total = 0;
            foreach (int[] scores in HighScorePerLevel.Values)
            {
                total += scores[i];
            }
            if (total > best_total)
            {
                best_total = total;
                best_index = i;
            }
        }
        GameConditions.GetConditionsFromIDIndex(best_index, out weather, out time);
    }

    /// <summary>
    /// The time of day under which the most levels have a score; DAY on a tie.
    /// </summary>
    public Condition_Time MostFrequentTime
    {
        get
        {
            int day, night, clear, rainy;
            CountScoredConditions(out day, out night, out clear, out rainy);
            return night > day ? Condition_Time.NIGHT : Condition_Time.DAY;
        }
    }

    /// <summary>
    /// The weather under which the most levels have a score; CLEAR on a tie.
    /// </summary>
    public Condition_Weather MostFrequentWeather
    {
        get
        {
            int day, night, clear, rainy;
            CountScoredConditions(out day, out night, out clear, out rainy);
            return rainy > clear ? Condition_Weather.RAINY : Condition_Weather.CLEAR;
        }
    }

    // How many level scores stand under each time of day and under each weather.
    private void CountScoredConditions(out int day, out int night, out int clear, out int rainy)
    {
        day = night = clear = rainy = 0;
        foreach (int[] scores in HighScorePerLevel.Values)
        {
            for (int i = 0; i < kNumConditions; ++i)
            {
                if (scores[i] <= 0)
                    continue;
                Condition_Weather weather;
                Condition_Time time;
                GameConditions.GetConditionsFromIDIndex(i, out weather, out time);
                if (time == Condition_Time.DAY) day++;
                if (time == Condition_Time.NIGHT) night++;
                if (weather == Condition_Weather.CLEAR) clear++;
                if (weather == Condition_Weather.RAINY) rainy++;
            }
        }
    }

    /// <summary>
    /// How much of the top rank over all levels of the level list has been reached, 0 to 100.
    /// </summary>
    public float GetSessionPercentCompleteScore()
    {
        LevelList level_list = GameEngine.Singleton.GetComponent<LevelList>();
        if (level_list.levelListData.Count == 0)
        {
            return 0.0f;
        }

        int ranks = 0;
        foreach (LevelListData level_data in level_list.levelListData)
        {
            SocietyRank rank;
            if (BestRankPerLevel.TryGetValue(level_data.filename, out rank))
            {
                ranks += (int)rank;
            }
        }
        return 100.0f * ranks / (level_list.levelListData.Count * (int)SocietyRank.RANK_4_KNIGHT);
    }

    #endregion

    private static string[] SplitList(string list, char separator)
    {
        return list.Length == 0 ? new string[0] : list.Split(separator);
    }

    private static GameStatistic NewStat(string stat_id, StatDataType stat_data_type)
    {
        switch (stat_data_type)
        {
            case StatDataType.Float: return new FloatCounter(stat_id);
            case StatDataType.Boolean: return new Flag(stat_id);
            case StatDataType.IntMax: return new IntMax(stat_id);
            default: return new IntCounter(stat_id);
        }
    }
}
