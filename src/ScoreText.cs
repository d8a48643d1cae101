/*
 * Fills and shows the base, total and multiplier score labels each time the object is enabled,
 * using score fields set beforehand. A label is skipped if its object is unset, and the multiplier
 * appears only above 1, so 3 shows as "3x".
 */
using UnityEngine;

public class ScoreText : MonoBehaviour {
    public GameObject BaseScoreText_GO;
    public GameObject MultiplierText_GO;
    public GameObject TotalScoreText_GO;

    public tk2dTextMesh BaseScoreTextMesh;
    public tk2dTextMesh MultiplierTextMesh;
    public tk2dTextMesh TotalScoreTextMesh;

    public int BaseScore;
    public int Multiplier;
    public int TotalScore;

    public ScoreType MyScoreType;

	protected void OnEnable () {
		if (BaseScoreText_GO)
        {
            BaseScoreTextMesh.text = BaseScore.ToString();
            BaseScoreText_GO.SetActive(true);
        }
        if (TotalScoreText_GO)
        {
            TotalScoreTextMesh.text = TotalScore.ToString();
            TotalScoreText_GO.SetActive(true);
        } 
        // At 1 or below, the multiplier object keeps whatever active state it already had.
        if (MultiplierText_GO && Multiplier > 1)
        {
            MultiplierTextMesh.text = Multiplier.ToString() + "x";
            MultiplierText_GO.SetActive(true);
        } 
	}
}
