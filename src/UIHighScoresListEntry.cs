using UnityEngine;

/// <summary>
/// One row of a high-score list; UIHighScoresListTopScores fills its texts and icons.
/// </summary>
public class UIHighScoresListEntry : MonoBehaviour
{
    public tk2dTextMesh playerRankAndName;
    public tk2dTextMesh playerRank;
    public tk2dTextMesh playerScore;

    public GameObject localScore;

    public GameObject iconClearDay;
    public GameObject iconClearNight;
    public GameObject iconRainyDay;
    public GameObject iconRainyNight;

    // one icon per society rank, starting at rank 1
    public GameObject[] societyRankIcons;

    public GameObject levelName;
}
