/*
 * Routes a level load through one of three loading-screen objects by writing the target name into
 * that object's UILoadLevelTransition and activating it. The two special map names use the
 * world-map screen, "CarriageHouse" before a game has started uses the simple screen, and every
 * other name uses the gameplay screen.
 */
using UnityEngine;

public class LoadScreenManager : MonoBehaviour {

    public GameObject LoadingScreen_WorldMap;
    public GameObject LoadingScreen_LevelGameplay;
    public GameObject LoadingScreen_MegaSimple;

    static LoadScreenManager s_pSingleton = null;
    public static LoadScreenManager Singleton { get { return s_pSingleton; } }

    void Awake()
    {
        // Any later instance is destroyed at once, so Singleton keeps pointing at the first one,
        // which survives scene loads.
        if (s_pSingleton != null)
        {
            DestroyImmediate(this.gameObject);
            return;
        }
        DontDestroyOnLoad(this.gameObject);
        s_pSingleton = this;
    }

    public void TransitionAndLoadLevel(string levelToLoad)
    {
        if (levelToLoad == "XX_WORLDMAP" || levelToLoad == "XX_FANTASTICARCADE")
        {
            LoadingScreen_WorldMap.GetComponent<UILoadLevelTransition>().LevelToLoad = levelToLoad;
            LoadingScreen_WorldMap.SetActive(true);
        }
        else if (SaveManager.Singleton.CurrentSession.HasStartedGame() == false && levelToLoad == "CarriageHouse")
        {
            LoadingScreen_MegaSimple.GetComponent<UILoadLevelTransition>().LevelToLoad = levelToLoad;
            LoadingScreen_MegaSimple.SetActive(true);
        }
        else
        {
            LoadingScreen_LevelGameplay.GetComponent<UILoadLevelTransition>().LevelToLoad = levelToLoad;
            LoadingScreen_LevelGameplay.SetActive(true);
        }
    }
}
