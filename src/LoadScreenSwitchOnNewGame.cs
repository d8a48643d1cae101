using UnityEngine;

/// <summary>
/// Shows one of two objects on the loading screen, by whether this is a new game. It decides on Awake,
/// before the save manager has loaded, from whether the game has ever saved, and keeps the answer for
/// IsNewGame.
/// </summary>
public class LoadScreenSwitchOnNewGame : MonoBehaviour
{
    public GameObject OnNewGame;
    public GameObject OnReturningGame;

    private static bool s_bIsNewGame = false;

    public static bool IsNewGame()
    {
        return s_bIsNewGame;
    }

    void Awake()
    {
        // SaveManager stamps SAVE_VERSION on every save.
        s_bIsNewGame = (PreviewLabs.PlayerPrefs.GetInt("SAVE_VERSION", 0) == 0);

        if (OnNewGame)
        {
            OnNewGame.SetActive(s_bIsNewGame);
        }
        if (OnReturningGame)
        {
            OnReturningGame.SetActive(!s_bIsNewGame);
        }
    }
}
