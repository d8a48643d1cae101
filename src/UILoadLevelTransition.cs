using UnityEngine;
using System.Collections;

/// <summary>
/// A loading screen that loads LevelToLoad when it is switched on, and switches itself off once the
/// level has loaded, so it can be used again.
/// </summary>
public class UILoadLevelTransition : MonoBehaviour
{
    public string LevelToLoad;

    void OnEnable()
    {
        StartCoroutine(LoadLevel());
    }

    private IEnumerator LoadLevel()
    {
        GameEngine.s_bLevelLoading = true;

        // One frame for the loading screen to show before the old level goes.
        yield return null;

        GameEngine.Singleton.ReleaseLevelData();
        Application.LoadLevel(LevelToLoad);

        // The load happens at the end of this frame.
        yield return null;

        gameObject.SetActive(false);
    }
}
