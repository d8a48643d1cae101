// The scenes and prefabs of the game, built in code (Unity would load them from scene files): each builder makes the
// objects its scene holds, with the tags, layers, inspector values and prefab references that its jobs need.
using UnityEngine;

public static class Scenes
{
    public const string First = "00_Boot";

    public static void Register()
    {
        EngineHost.RegisterScene(First, BootScene.Build);
        EngineHost.RegisterScene("01_LOAD_MemoryMaster", MasterScenes.MemoryMaster);
        EngineHost.RegisterScene("01_LOAD_Settings", MasterScenes.Settings);
        EngineHost.RegisterScene("01_LOAD_UIMaster", MasterScenes.UIMaster);
        EngineHost.RegisterScene("01_LOAD_InputMaster", MasterScenes.InputMaster);
        EngineHost.RegisterScene("01_LOAD_GameEngine", MasterScenes.GameEngine);
        EngineHost.RegisterScene("XX_WORLDMAP", LevelScenes.WorldMap);
        LevelRules.Register();
        EngineHost.RegisterScene("CarriageHouse", LevelScenes.CarriageHouse);
        EngineHost.RegisterScene(LevelCourtyard.Name, LevelCourtyard.Build);
        EngineHost.RegisterScene(LevelHold.Name, LevelHold.Build);
        EngineHost.RegisterScene("Cellar", CameraScenes.Cellar);
        EngineHost.RegisterScene(LevelTopDown.Name, LevelTopDown.Build);
        EngineHost.RegisterScene(LevelCoop.Name, LevelCoop.Build);
        EngineHost.RegisterScene(LevelInsects.Name, LevelInsects.Build);
        EngineHost.RegisterScene(LevelMemTest.Name, LevelMemTest.Build);
        EngineHost.RegisterResource("InGameUIMaster", HudPrefab.Build);
        EngineHost.RegisterResource(MasterScenes.SkeletonSide, () => MasterScenes.Skeleton("Spider_Side"));
        EngineHost.RegisterResource(MasterScenes.SkeletonTop, () => MasterScenes.Skeleton("Spider_Top"));
    }
}
