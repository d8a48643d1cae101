/// <summary>
/// A finished level's result as the high-score screen receives it.
/// </summary>
public class UIHighScoreData
{
    public string               player_name;
    public int                  score;
    public SocietyRank          society_rank;
    public Condition_Weather    condition_weather;
    public Condition_Time       condition_time;
    public int                  level_id;
    public float                time;
    /// <summary>
    /// UILevelCompleteWindow.GetLevelScore does not set this field, so the scores it builds carry 0
    /// here.
    /// </summary>
    public float                percentage_bugs_eaten;
    public int                  num_bugs_eaten;
    /// <summary>
    /// Filled from the current save session's SessionIndex.
    /// </summary>
    public int                  session_id;

    /// <summary>
    /// Builds a new LeaderboardScoreData and copies each field across, so later changes to this
    /// object do not alter the returned one.
    /// </summary>
    public LeaderboardScoreData ToLeaderboardScoreData()
    {
        LeaderboardScoreData data = new LeaderboardScoreData();
        data.player_name = player_name;
        data.score = score;
        data.society_rank = society_rank;
        data.condition_weather = condition_weather;
        data.condition_time = condition_time;
        data.level_id = level_id;
        data.time = time;
        data.percentage_bugs_eaten = percentage_bugs_eaten;
        data.num_bugs_eaten = num_bugs_eaten;
        // This is the only field whose name differs between the two types.
        data.sessionID = session_id;
        return data;
    }
}
