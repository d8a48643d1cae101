// The memory test "XX_MEMTEST", a developer's level reached from the world map: its profiler (kept across the loads,
// with the teleport manager it shows the rooms through) loads each level of its scene list under each of the four
// conditions, shows each room of it for a second, and writes what the room holds in texture memory and the sprite
// collections nothing should hold to a file in the save folder; then it comes back here for the next.
using UnityEngine;
using static Build;

public static class LevelMemTest
{
    public const string Name = "XX_MEMTEST";

    public static void Build()
    {
        GameObject go = Obj("MemTest", null, "MemTest");
        go.AddComponent<MakePersistent>();
        go.AddComponent<TeleportManager>();
        go.AddComponent<GetSceneNames>().scenes = new[] { "CarriageHouse", "", "NoSuchLevel" };
        InGameTextureMemoryProfiler profiler = go.AddComponent<InGameTextureMemoryProfiler>();
        profiler.time_on_each_plane = 1f;
        profiler.level_loader_home = Loader("LoadHome", go, Name);
        profiler.level_loader_game = Loader("LoadLevel", go, null);

        // The camera behaviour that has the level's camera show each room whole.
        profiler.camera_behavior = Off("ShowEntireRoom", go).AddComponent<CameraBehavior_ShowEntireRoom>();
    }

    static UILoadLevelTransition Loader(string name, GameObject parent, string level)
    {
        UILoadLevelTransition loader = Off(name, parent).AddComponent<UILoadLevelTransition>();
        loader.LevelToLoad = level;
        return loader;
    }

    public static void MapButton(GameObject map_ui)
    {
        GameObject go = Text("Button_" + Name, map_ui, "Memory test").gameObject;
        go.AddComponent<tk2dUIItem>();
        go.AddComponent<WorldMapButton>().level_filename = Name;
    }
}
