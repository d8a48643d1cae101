using UnityEngine;

/// <summary>
/// Marks a high-score list as scrolling: UIHighScoresListTopScores clones entryTemplate into rows
/// itemSpacingPixels apart and scrolls them with scrollArea.
/// </summary>
public class UIHighScoreScrollList : MonoBehaviour
{
    public float itemSpacingPixels;
    public UIHighScoresListEntry entryTemplate;
    public tk2dUIScrollableArea scrollArea;
}
