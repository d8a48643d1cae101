// The level "Courtyard", reached from the world map: one room dressed by the conditions (rain and moonlight that come
// and go with them, a lightmap set per condition, an ant that rests at night and one that shelters from the rain) and
// its puzzle: the spider walking into the gargoyle switch on the floor turns the gargoyle, which then lets a drop fall
// from the ceiling; walking into it again turns it back; the secret switch turns it once.
using UnityEngine;
using static Build;

public static class LevelCourtyard
{
    public const string Name = "Courtyard";

    static GameObject s_Droplet;

    // The drop the ceiling lets fall: pooled on the GameEngine object.
    public static GameObject Droplet
    {
        get
        {
            if (s_Droplet == null)
            {
                s_Droplet = EngineHost.Asset(() =>
                {
                    GameObject go = new GameObject("Droplet");
                    go.AddComponent<Rigidbody2D>();
                    go.AddComponent<CircleCollider2D>().isTrigger = true;
                    go.GetComponent<CircleCollider2D>().radius = 4f;
                    go.AddComponent<Droplet>();
                    return go;
                });
            }
            return s_Droplet;
        }
    }

    public static ObjectPoolManager.Pool[] Pools()
    {
        return new[] { new ObjectPoolManager.Pool { prefab = Droplet, size = 4 } };
    }

    public static void Build()
    {
        LevelScenes.GameLevel();

        GamePlane room = LevelScenes.Room("Courtyard", Vector2.zero, LevelScenes.RoomHeight);
        room.compass_direction = CompassDirection.NORTH;

        CameraManager camera = LevelScenes.FollowCamera();
        camera.gameObject.AddComponent<CoopCameraManager>();

        GamePrefabs.Spider(new Vector3(300f, 200f, 0f));

        Dressing(room.gameObject);
        Gargoyle(room.gameObject);
    }

    static void Dressing(GameObject room)
    {
        ActivateByCurrentConditionsRunTime rain = Obj("RainDressing", room).AddComponent<ActivateByCurrentConditionsRunTime>();
        rain.Clear_doAction = false;
        rain.deactiveIfConditionsDontMatch = true;
        rain.toActivate = new[] { Off("RainOutside", room) };
        Text("RainOutsideText", rain.toActivate[0], "Rain streams down the windows.");

        ActivateByCurrentConditionsRunTime night = Obj("NightDressing", room).AddComponent<ActivateByCurrentConditionsRunTime>();
        night.Day_doAction = false;
        night.deactiveIfConditionsDontMatch = true;
        night.toActivate = new[] { Off("Moonlight", room) };
        Text("MoonlightText", night.toActivate[0], "Moonlight falls across the floor.");

        ConditionalLightmaps lightmaps = Obj("Lightmaps", room).AddComponent<ConditionalLightmaps>();
        lightmaps.DAY_CLEAR = Lightmap("DAY_CLEAR");
        lightmaps.DAY_RAINY = Lightmap("DAY_RAINY");
        lightmaps.NIGHT_CLEAR = Lightmap("NIGHT_CLEAR");
        lightmaps.NIGHT_RAINY = Lightmap("NIGHT_RAINY");

        // An ant that crawls by day and rests at night.
        Insect sleeper = GamePrefabs.CrawlingInsect("INSECT_ANT", new Vector3(1300f, 100f, 0f));
        sleeper.name = "Sleeper";
        InsectBehavior_Crawl crawl = sleeper.GetComponent<InsectBehavior_Crawl>();
        crawl.enabled = false;
        InsectBehavior_Timer rest = Rest(sleeper, crawl);
        SwitchDefaultBehaviorOnConditions by_time = sleeper.gameObject.AddComponent<SwitchDefaultBehaviorOnConditions>();
        by_time.Behavior_ClearDay = by_time.Behavior_RainyDay = crawl;
        by_time.Behavior_ClearNight = by_time.Behavior_RainyNight = rest;

        // An ant that crawls under a clear sky and shelters from the rain.
        Insect shelterer = GamePrefabs.CrawlingInsect("INSECT_ANT", new Vector3(1450f, 100f, 0f));
        shelterer.name = "Shelterer";
        crawl = shelterer.GetComponent<InsectBehavior_Crawl>();
        crawl.enabled = false;
        rest = Rest(shelterer, crawl);
        InsectBehavior_SwitchOnConditions by_weather = GamePrefabs.Serialized(shelterer.gameObject.AddComponent<InsectBehavior_SwitchOnConditions>());
        by_weather.Behavior_ClearDay = by_weather.Behavior_ClearNight = crawl;
        by_weather.Behavior_RainyDay = by_weather.Behavior_RainyNight = rest;
    }

    // The gargoyle high on the wall, its switch and its secret switch on the floor, and the drop its turn lets fall.
    static void Gargoyle(GameObject room)
    {
        S2TransformOverTime gargoyle = GamePrefabs.Serialized(Obj("Gargoyle", room).AddComponent<S2TransformOverTime>());
        gargoyle.transform.position = new Vector3(800f, 700f, 0f);
        gargoyle.target_rotation_offset = new Vector3(0f, 0f, 90f);

        S2Emitter drip = Obj("Drip", room).AddComponent<S2Emitter>();
        drip.transform.position = new Vector3(700f, 860f, 0f);
        drip.to_emit = Droplet;
        drip.dropGravityScale = 20f;
        gargoyle.message_on_complete = true;
        gargoyle.message_receiver = drip;

        gargoyle.gargoyleIconButton = Switch("GargoyleSwitch", room, 600f).AddComponent<GargoylesToggleIconButton>();
        gargoyle.gargoyleIconButton.transformOverTime = gargoyle;
        gargoyle.gargoyleSecretSwitch = Switch("GargoyleSecretSwitch", room, 1000f).AddComponent<GargoylesSecretSwitch>();
        gargoyle.gargoyleSecretSwitch.transformOverTime = gargoyle;
    }

    // A 3D trigger box low over the floor.
    static GameObject Switch(string name, GameObject room, float x)
    {
        GameObject go = Obj(name, room);
        go.transform.position = new Vector3(x, 40f, 0f);
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(60f, 80f, 200f);
        return go;
    }

    // A rest so long it lasts the level, then crawling again.
    static InsectBehavior_Timer Rest(Insect insect, InsectBehavior_Crawl crawl)
    {
        InsectBehavior_Timer rest = GamePrefabs.Serialized(insect.gameObject.AddComponent<InsectBehavior_Timer>());
        rest.enabled = false;
        rest.behavior_time = 100000f;
        rest.post_timer_behavior = crawl;
        rest.make_tackleable = true;
        return rest;
    }

    static LightmapTextures Lightmap(string condition)
    {
        Texture2D texture = new Texture2D(1, 1);
        texture.name = "Courtyard_" + condition;
        return new LightmapTextures { textures_far = new[] { texture }, textures_near = new Texture2D[0] };
    }
}
