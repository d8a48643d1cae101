using System;

/// <summary>
/// A level's score thresholds for each society rank; every level score starts at searcher.
/// </summary>
[Serializable]
public class RankConditions
{
    public int apprentice_score = 5000;
    public int scholar_score = 15000;
    public int knight_score = 30000;

    public SocietyRank GetRankForScore(int score)
    {
        if (score >= knight_score)
        {
            return SocietyRank.RANK_4_KNIGHT;
        }
        if (score >= scholar_score)
        {
            return SocietyRank.RANK_3_SCHOLAR;
        }
        if (score >= apprentice_score)
        {
            return SocietyRank.RANK_2_APPRENTICE;
        }
        return SocietyRank.RANK_1_SEARCHER;
    }

    /// <summary>
    /// The localization key of a rank's name is the rank's own name.
    /// </summary>
    public static string GetStringTagForRank(SocietyRank rank)
    {
        return rank.ToString();
    }
}
