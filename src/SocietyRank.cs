/// <summary>
/// Rank a score reaches in a level; compared and sent to the leaderboard as its int value.
/// </summary>
public enum SocietyRank
{
    RANK_0_UNRANKED = 0,
    RANK_1_SEARCHER = 1,
    RANK_2_APPRENTICE = 2,
    RANK_3_SCHOLAR = 3,
    RANK_4_KNIGHT = 4
}
