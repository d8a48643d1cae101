/// <summary>
/// One eaten insect in GameMode's score history: its type, the score it gave and when.
/// </summary>
public class InsectScoreRecord
{
    public InsectTypeData insect_type;
    public int score;
    public float time_stamp;
}
