// The larder: a level of its own, reached from the world map, for the level's rules and the HUD. One room: the spider
// at the left end of the floor, a row of ants it devours by walking into them, the exit portal at the right end. Its
// rank thresholds are low enough for the row to reach every rank. Three kinds of it: the standard scoring, the frenzy
// scoring, and a hungry one whose spider starts without silk.
using UnityEngine;
using static Build;

public static class LevelRules
{
    public const string Name = "Larder";
    public const string Frenzy = "LarderFrenzy";
    public const string Hungry = "LarderHungry";
    static readonly float[] AntsX = { 500f, 650f, 800f, 950f };

    public static void Register()
    {
        EngineHost.RegisterScene(Name, () => Build(ScoringSystem.v3_Standard, 20));
        EngineHost.RegisterScene(Frenzy, () => Build(ScoringSystem.v2_Frenzy, 20));
        EngineHost.RegisterScene(Hungry, () => Build(ScoringSystem.v3_Standard, 0));
    }

    public static void AddToLevelList(LevelList levels)
    {
        levels.levelListData.Add(new LevelListData { filename = Name, id = 20 });
        levels.levelListData.Add(new LevelListData { filename = Frenzy, id = 21 });
        levels.levelListData.Add(new LevelListData { filename = Hungry, id = 22 });
    }

    // The world map's buttons for the three kinds.
    public static void MapButtons(GameObject map_ui)
    {
        foreach (string level in new[] { Name, Frenzy, Hungry })
        {
            GameObject go = Obj("Button_" + level, map_ui);
            go.AddComponent<tk2dUIItem>();
            go.AddComponent<WorldMapButton>().level_filename = level;
        }
    }

    static void Build(ScoringSystem scoring, int silk)
    {
        GameObject level = Obj("LevelData", null, "GameLevel");
        LevelData data = level.AddComponent<LevelData>();
        data.LevelRankConditions.apprentice_score = 200;
        data.LevelRankConditions.scholar_score = 400;
        data.LevelRankConditions.knight_score = 800;
        GameMode_Adventure mode = level.AddComponent<GameMode_Adventure>();
        mode.scoring_system = scoring;
        mode.silk_threads_at_start = silk;
        // The last seconds of hunger are told in the warning colour.
        foreach (GameMode.TimeLeftToKey message in mode.timeLeftMessages)
        {
            message.useCustomColor = message.timeLeft <= 5;
        }
        Obj("InsectMarkup", null, "InsectMarkupContainer").AddComponent<InsectMarkupContainer>();

        GamePlane room = LevelScenes.Room("Larder", Vector2.zero, LevelScenes.RoomHeight);
        CameraManager camera = LevelScenes.FollowCamera();
        camera.gameObject.AddComponent<CameraBehavior_ShowEntireRoom>().enabled = false;
        camera.gameObject.AddComponent<CoopCameraManager>();

        GamePrefabs.Spider(new Vector3(200f, 100f, 0f));
        foreach (float x in AntsX)
        {
            // Each stays at its place, so the spider meets the row in order.
            Insect ant = GamePrefabs.CrawlingInsect("INSECT_ANT", new Vector3(x, 100f, 0f));
            ant.GetComponent<InsectBehavior_Crawl>().crawl_distance_min = 0f;
            ant.GetComponent<InsectBehavior_Crawl>().crawl_distance_max = 0f;
            InsectBehavior_Eaten eaten = GamePrefabs.Serialized(ant.gameObject.AddComponent<InsectBehavior_Eaten>());
            eaten.activate_on_spider_touch = true;
            eaten.enabled = false;
        }

        GameObject portal = Obj("ExitPortal", room.gameObject);
        portal.transform.localPosition = new Vector2(LevelScenes.RoomWidth - 100f, 60f);
        BoxCollider2D box = portal.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = new Vector2(120f, 120f);
        portal.AddComponent<Portal>();
    }
}
