// The first scene, "00_Boot": the loading screen. Its LoadScreenLoader loads the master scenes, shows the
// loading text once the UI master is online, then the first-time, training or returning screen; each of those has a
// play button that loads its level.
using UnityEngine;
using static Build;

public static class BootScene
{
    public static void Build()
    {
        GameObject root = Obj("LoadScreen");
        LoadScreenLoader loader = root.AddComponent<LoadScreenLoader>();
        Obj("LocationQuery", root).AddComponent<StartLocationQuery>();

        loader.ActivateWhenUIMasterOnline = Off("UIMasterOnline", root);
        loader.ActivateWhenUIMasterOnline.AddComponent<UIAlphaOverTime>();
        Text("LoadingText", loader.ActivateWhenUIMasterOnline, "Loading...");

        loader.ActivateWhenDone_FirstTime = Screen("FirstTimeScreen", root, "Welcome! A new spider wakes in the carriage house.", "CarriageHouse");
        loader.ActivateWhenDone_TrainingNotYetCompleted = Screen("TrainingScreen", root, "Your training is not finished yet.", "CarriageHouse");
        loader.ActivateWhenDone_Subsequent = Screen("ReturningScreen", root, "Welcome back!", "XX_WORLDMAP");
    }

    // A screen that starts off, with its text and a play button that switches on the transition to its level.
    static GameObject Screen(string name, GameObject parent, string text, string level)
    {
        GameObject screen = Off(name, parent);
        screen.AddComponent<UIAlphaOverTime>();
        Text(name + "Text", screen, text);
        GameObject transition = Off(name + "Transition", screen);
        transition.AddComponent<UILoadLevelTransition>().LevelToLoad = level;
        Button("PlayButton", screen, "Play", null, null, transition);
        return screen;
    }
}
