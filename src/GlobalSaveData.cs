/*
 * Keeps the profile data shared by every save slot in memory, and moves it to and from the
 * PlayerPrefs store as flat keys. Load clears memory first, then rebuilds each level's ten-row
 * table from keys named after that level and row. Save writes the same keys back from the tables.
 * SubmitLocalHighScore ranks a new score into a table. GetLocalHighScores makes a table on first
 * use, so asking for a level adds an entry that the next Save writes. Free rows carry a score of
 * -1 and sit below real ones.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The part of the profile shared by all save slots: which slot is current, the local top scores
/// of each level, and the training progress.
/// </summary>
[Serializable]
public class GlobalSaveData
{
    /// <summary>
    /// Every table is expected to hold exactly this many rows, because Load, Save and
    /// SubmitLocalHighScore all index rows up to this count.
    /// </summary>
    public const int kNumLocalHighScores = 10;

    const string SESSION_INDEX_KEY = "CurrentSessionIndex";
    const string TIME_SWITCHING_KEY = "TimeSwitchingUnlocked";
    /// <summary>
    /// Holds the comma-joined list of level names, and Load reads rows only for the levels in this
    /// list.
    /// </summary>
    const string LOCAL_SCORE_LEVELS_KEY = "LOCAL_SCORE_LEVELS";

    public int current_session_index = 0;

    /// <summary>
    /// Training data: whether the player has unlocked switching the time so far.
    /// </summary>
    public bool TimeSwitchingUnlocked = false;

    /// <summary>
    /// Per level file name, the best scores first. Free rows have a negative score.
    /// </summary>
    public Dictionary<string, LocalPlayerScore[]> LevelLocalHighScores = new Dictionary<string, LocalPlayerScore[]>();

    public void Load()
    {
        ResetData();

        current_session_index = PreviewLabs.PlayerPrefs.GetInt(SESSION_INDEX_KEY, 0);
        TimeSwitchingUnlocked = PreviewLabs.PlayerPrefs.GetBool(TIME_SWITCHING_KEY, false);

        // With no saved level list there are no tables to rebuild, and the dictionary stays empty
        // after ResetData.
        string levels = PreviewLabs.PlayerPrefs.GetString(LOCAL_SCORE_LEVELS_KEY, string.Empty);
        if (levels.Length == 0)
        {
            return;
        }

        foreach (string level in levels.Split(','))
        {
            // GetLocalHighScores hands back a fresh table of free rows, since ResetData just
            // emptied the dictionary. Each row is then overwritten, and a row whose keys are
            // missing loads as a free row with score -1.
            LocalPlayerScore[] scores = GetLocalHighScores(level);
            for (int i = 0; i < kNumLocalHighScores; ++i)
            {
                string key = GetLocalScoreKey(level, i);
                scores[i] = new LocalPlayerScore(
                    PreviewLabs.PlayerPrefs.GetString(key + "_NAME", string.Empty),
                    PreviewLabs.PlayerPrefs.GetInt(key + "_SCORE", -1),
                    (SocietyRank)PreviewLabs.PlayerPrefs.GetInt(key + "_SOCRANK", 0),
                    (Condition_Weather)PreviewLabs.PlayerPrefs.GetInt(key + "_WEATHER", 0),
                    (Condition_Time)PreviewLabs.PlayerPrefs.GetInt(key + "_TIME", 0),
                    PreviewLabs.PlayerPrefs.GetInt(key + "_LEVEL_ID", 0),
                    PreviewLabs.PlayerPrefs.GetFloat(key + "_LEVEL_TIME", 0.0f),
                    PreviewLabs.PlayerPrefs.GetFloat(key + "_LEVEL_PERCENTAGE_EATEN", 0.0f),
                    PreviewLabs.PlayerPrefs.GetInt(key + "_NUM_EATEN", 0),
                    PreviewLabs.PlayerPrefs.GetInt(key + "_SESHID", 0),
                    PreviewLabs.PlayerPrefs.GetBool(key + "_SUBMITTED_SCORE", false));
            }
        }
    }

    public void Save()
    {
        PreviewLabs.PlayerPrefs.SetInt(SESSION_INDEX_KEY, current_session_index);
        PreviewLabs.PlayerPrefs.SetBool(TIME_SWITCHING_KEY, TimeSwitchingUnlocked);

        // The list is rewritten whole on each Save. A level that is no longer in memory therefore
        // drops out of what Load reads, even though its row keys stay in storage.
        List<string> levels = new List<string>(LevelLocalHighScores.Keys);
        PreviewLabs.PlayerPrefs.SetString(LOCAL_SCORE_LEVELS_KEY, string.Join(",", levels.ToArray()));

        foreach (string level in levels)
        {
            LocalPlayerScore[] scores = LevelLocalHighScores[level];
            // This relies on every table having kNumLocalHighScores rows, which holds for tables
            // made by GetLocalHighScores.
            for (int i = 0; i < kNumLocalHighScores; ++i)
            {
                string key = GetLocalScoreKey(level, i);
                LocalPlayerScore score = scores[i];
                PreviewLabs.PlayerPrefs.SetString(key + "_NAME", score.name);
                PreviewLabs.PlayerPrefs.SetInt(key + "_SCORE", score.score);
                PreviewLabs.PlayerPrefs.SetInt(key + "_SOCRANK", (int)score.society_rank);
                PreviewLabs.PlayerPrefs.SetInt(key + "_WEATHER", (int)score.weather);
                PreviewLabs.PlayerPrefs.SetInt(key + "_TIME", (int)score.time);
                PreviewLabs.PlayerPrefs.SetInt(key + "_LEVEL_ID", score.level_id);
                PreviewLabs.PlayerPrefs.SetFloat(key + "_LEVEL_TIME", score.levelTime);
                PreviewLabs.PlayerPrefs.SetFloat(key + "_LEVEL_PERCENTAGE_EATEN", score.percentage_bugs_eaten);
                PreviewLabs.PlayerPrefs.SetInt(key + "_NUM_EATEN", score.num_bugs_eaten);
                PreviewLabs.PlayerPrefs.SetInt(key + "_SESHID", score.sessionID);
                PreviewLabs.PlayerPrefs.SetBool(key + "_SUBMITTED_SCORE", score.successfullySubmittedToServers);
            }
        }
    }

    /// <summary>
    /// Clears memory only; storage keeps the old data until Save.
    /// </summary>
    public void ResetData()
    {
        current_session_index = 0;
        LevelLocalHighScores.Clear();
        ResetTrainingData();
    }

    public void ResetTrainingData()
    {
        TimeSwitchingUnlocked = false;
    }

    /// <summary>
    /// Puts the score into its level's local table, below any equal score already there. Returns its
    /// row, or -1 when it is not good enough for the table.
    /// </summary>
    public int SubmitLocalHighScore(UIHighScoreData score, bool alreadySubmitted)
    {
        // Tables are keyed by the level's file name, looked up from its id. These are the same
        // names that Save joins into the level list.
        string level = GameEngine.Singleton.GetComponent<LevelList>().GetDataById(score.level_id).filename;
        LocalPlayerScore[] scores = GetLocalHighScores(level);

        for (int i = 0; i < kNumLocalHighScores; ++i)
        {
            // The strict comparison puts a new score below any equal one. Example: rows hold 900,
            // 500, 500 and then free rows at -1. Submitting 500 fails at rows 0 to 2 and lands in
            // row 3, since 500 > -1. A score of -1 or less never enters the table.
            if (score.score > scores[i].score)
            {
                // The rows below move down one, and the last one drops out of the table.
                Array.Copy(scores, i, scores, i + 1, kNumLocalHighScores - i - 1);
                // Array.Copy handles the overlapping ranges correctly: for i = 3, rows 3 to 8 land
                // in rows 4 to 9 before row 3 is overwritten here.
                scores[i] = new LocalPlayerScore(score.player_name, score.score, score.society_rank, score.condition_weather,
                    score.condition_time, score.level_id, score.time, score.percentage_bugs_eaten, score.num_bugs_eaten,
                    score.session_id, alreadySubmitted);
                return i;
            }
        }
        return -1;
    }

    public string DebugPrint()
    {
        string debug_str = "\nGLOBAL SAVE DATA\n";
        debug_str += "current_session_index\t" + current_session_index + "\n";
        debug_str += "TimeSwitchingUnlocked\t" + TimeSwitchingUnlocked + "\n";
        foreach (KeyValuePair<string, LocalPlayerScore[]> pair in LevelLocalHighScores)
        {
            debug_str += "LOCAL HIGH SCORES " + pair.Key + "\n";
            foreach (LocalPlayerScore score in pair.Value)
            {
                // Inserts keep real scores above free rows, so the first negative score marks the
                // end of the rows worth printing.
                if (score.score < 0)
                {
                    break;
                }
                debug_str += "\t" + score.name + "\t" + score.score + "\t" + score.society_rank + "\t" + score.weather + "/" + score.time
                    + "\tsubmitted: " + score.successfullySubmittedToServers + "\n";
            }
        }
        return debug_str;
    }

    /// <summary>
    /// The level's table, made with free rows the first time it is asked for.
    /// </summary>
    private LocalPlayerScore[] GetLocalHighScores(string level)
    {
        LocalPlayerScore[] scores;
        // A missing level is added to the dictionary rather than only returned, so later inserts
        // persist in memory and are written by Save.
        if (!LevelLocalHighScores.TryGetValue(level, out scores))
        {
            scores = new LocalPlayerScore[kNumLocalHighScores];
            for (int i = 0; i < kNumLocalHighScores; ++i)
            {
                scores[i] = new LocalPlayerScore(string.Empty, -1, SocietyRank.RANK_0_UNRANKED, Condition_Weather.CLEAR, Condition_Time.DAY,
                    0, 0.0f, 0.0f, 0, 0, false);
            }
            LevelLocalHighScores.Add(level, scores);
        }
        return scores;
    }

    private static string GetLocalScoreKey(string level, int index)
    {
        // Example: level "forest" at row 3 gives "LOCAL_SCORE_forest_IDX_3", and Load and Save
        // append suffixes such as "_SCORE" to it.
        return string.Format("LOCAL_SCORE_{0}_IDX_{1}", level, index);
    }
}
