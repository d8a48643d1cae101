using UnityEngine;

/// <summary>
/// Shows the player name of the current save slot in the text mesh on this object.
/// </summary>
public class UISetTextWithPlayerName : MonoBehaviour
{
    void OnEnable()
    {
        UpdateName();
    }

    public void UpdateName()
    {
        GetComponent<tk2dTextMesh>().text = SaveManager.Singleton.CurrentSession.PlayerName;
    }
}
