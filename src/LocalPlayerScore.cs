/// <summary>
/// One row of a level's local high-score table, with whether it has reached the leaderboard yet.
/// </summary>
public class LocalPlayerScore
{
    /// <summary>
    /// All fields are public and writable, and nothing here checks that score, rank and bug counts
    /// agree.
    /// </summary>
    public string               name;
    public int                  score;
    public SocietyRank          society_rank;
    /// <summary>
    /// Weather and time together name one of the four conditions that SessionSaveData keeps a best
    /// score for per level.
    /// </summary>
    public Condition_Weather    weather;
    public Condition_Time       time;
    public int                  level_id;
    public float                levelTime;
    public float                percentage_bugs_eaten;
    public int                  num_bugs_eaten;
    public int                  sessionID;
    public bool                 successfullySubmittedToServers;

    /// <summary>
    /// Parameters follow the field order and are copied unchanged; several int and float parameters
    /// sit side by side, so swapped arguments still compile.
    /// </summary>
    public LocalPlayerScore(string name, int score, SocietyRank society_rank, Condition_Weather weather, Condition_Time time, int level_id,
                            float levelTime, float percentage_bugs_eaten, int num_bugs_eaten, int sessionID, bool successfullySubmittedToServers)
    {
        this.name = name;
        this.score = score;
        this.society_rank = society_rank;
        this.weather = weather;
        this.time = time;
        this.level_id = level_id;
        this.levelTime = levelTime;
        this.percentage_bugs_eaten = percentage_bugs_eaten;
        this.num_bugs_eaten = num_bugs_eaten;
        this.sessionID = sessionID;
        this.successfullySubmittedToServers = successfullySubmittedToServers;
    }
}
