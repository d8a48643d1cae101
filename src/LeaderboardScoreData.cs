/*
 * Holds one leaderboard entry as public fields and renders it as a tab-indented, multi-line text
 * block. ToString writes one labelled line per field. Weather and time are merged into a single
 * condition ID through GameConditions, and the society rank is printed as its string tag through
 * RankConditions. sessionID and uniqueID are never printed.
 */
using UnityEngine;
using System.Text;

public class LeaderboardScoreData 
{
    public string                player_name;
    public int                   score;
    public int                   game_mode_id;
    public int                   rank;
    public float                 time;
    public float                 percentage_bugs_eaten;
    public int                   num_bugs_eaten;
    public int                   level_id;
    /// <summary>
    /// These defaults stay in place until a caller overwrites them, so an entry filled without rank
    /// or conditions reports the first searcher rank in clear daytime.
    /// </summary>
    public SocietyRank           society_rank = SocietyRank.RANK_1_SEARCHER;
	public Condition_Time 		condition_time = Condition_Time.DAY;
	public Condition_Weather 		condition_weather = Condition_Weather.CLEAR;
   	public int                          sessionID;
        public string uniqueID;
    

    public override string ToString()
    {
        StringBuilder buffer = new StringBuilder();

        buffer.AppendLine("LeaderboardScoreData:");
        // A null player_name appends nothing, which leaves the label with an empty value.
        buffer.Append("\t").Append("Player Name:\t"); buffer.Append(player_name).AppendLine();
        buffer.Append("\t").Append("Score:\t\t"); buffer.Append(score).AppendLine();
        buffer.Append("\t").Append("GameMode ID:\t"); buffer.Append(game_mode_id).AppendLine();
        buffer.Append("\t").Append("Rank:\t\t"); buffer.Append(rank).AppendLine();
        buffer.Append("\t").Append("Time:\t\t"); buffer.Append(time).AppendLine();
        buffer.Append("\t").Append("% Bugs Eaten:\t");buffer.Append(percentage_bugs_eaten).AppendLine();
        buffer.Append("\t").Append("# Bugs Eaten:\t");buffer.Append(num_bugs_eaten).AppendLine();
        buffer.Append("\t").Append("Level id:\t");buffer.Append(level_id).AppendLine();
		// Only the combined ID is printed, so the separate weather and time values are not visible
		// in this output.
		buffer.Append("\t").Append("Condition Id:\t"); buffer.Append(GameConditions.GetIDFromConditions(condition_weather, condition_time)).AppendLine();
		buffer.Append("\t").Append("Society Rank:\t"); buffer.Append(RankConditions.GetStringTagForRank(society_rank)).AppendLine();
	

        return buffer.ToString();
    }
}
