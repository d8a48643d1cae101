// The carriage house's sounds and effects, and the audio managers and effect pools they use: a creaking board on the
// garage floor, water dripping down the garage wall onto a wet patch of floor, a snow globe, a tinted beam, a storm
// on a rainy day (lightning in the loft's window, rain on the screen), a lantern, leaves in the screen's corner that
// the spider and insects show through, the level's music and ambience; the camera's render settings; the ant's sounds
// and LOD box; the spider's jump blur and sounds. Art is a blank placeholder, sounds are silent clips of a length.
using System.Linq;
using UnityEngine;
using static Build;

public static class LevelEffects
{
    static GameObject s_WaterDrop;
    static GameObject s_Splash;
    static GameObject s_Spray;
    static tk2dSprite s_RainDrop;

    // The drop that runs down an FX path; it has no trail.
    static GameObject WaterDrop
    {
        get
        {
            if (s_WaterDrop == null)
            {
                s_WaterDrop = EngineHost.Asset(() =>
                {
                    GameObject go = new GameObject("WaterDrop");
                    go.AddComponent<DropletDrippingFX>();
                    return go;
                });
            }
            return s_WaterDrop;
        }
    }

    // The splash a drop leaves where it ends.
    static GameObject Splash
    {
        get
        {
            if (s_Splash == null)
            {
                s_Splash = EngineHost.Asset(() =>
                {
                    GameObject go = new GameObject("Splash");
                    go.AddComponent<ParticleSystem>();
                    return go;
                });
            }
            return s_Splash;
        }
    }

    // The spray of a wet floor.
    static ParticleSystem Spray
    {
        get
        {
            if (s_Spray == null)
            {
                s_Spray = EngineHost.Asset(() =>
                {
                    GameObject go = new GameObject("Spray");
                    go.AddComponent<ParticleSystem>().emissionRate = 5f;
                    return go;
                });
            }
            return s_Spray.GetComponent<ParticleSystem>();
        }
    }

    // A drop of rain on the screen.
    static tk2dSprite RainDrop
    {
        get
        {
            if (s_RainDrop == null)
            {
                s_RainDrop = EngineHost.Asset(() => new GameObject("RainDrop").AddComponent<tk2dSprite>());
                s_RainDrop.color = new Color(1f, 1f, 1f, 0.8f);
            }
            return s_RainDrop;
        }
    }

    // The pools of the other levels, and the drops' and splashes'.
    public static ObjectPoolManager.Pool[] Pools(ObjectPoolManager.Pool[] others)
    {
        return others.Concat(new[]
        {
            new ObjectPoolManager.Pool { prefab = WaterDrop, size = 4 },
            new ObjectPoolManager.Pool { prefab = Splash, size = 4, lifetime = 0.5f },
        }).ToArray();
    }

    // The music master (tagged MusicMaster) with the playlists the levels name.
    public static GameObject MusicMaster()
    {
        GameObject go = Obj("MusicMaster", null, "MusicMaster");
        go.AddComponent<MusicManager>().playlists = new[]
        {
            new MusicManager.Playlist { name = "CarriageHouse", tracks = new[] { Clip("CarriageHouseTheme", 8f), Clip("CarriageHouseTheme2", 6f) } },
        };
        return go;
    }

    // The ambience of each weather and time of day.
    public static GameObject AmbientAudio()
    {
        GameObject go = Obj("AmbientAudio", null, "AmbientAudio");
        go.AddComponent<AmbientAudioManager>().tracks = new[]
        {
            new AmbientAudioManager.AmbientTrack { name = "Birds", clip = Clip("Birds", 40f) },
            new AmbientAudioManager.AmbientTrack { name = "Crickets", clip = Clip("Crickets", 40f) },
            new AmbientAudioManager.AmbientTrack { name = "Rain", clip = Clip("Rain", 40f) },
            new AmbientAudioManager.AmbientTrack { name = "RainAtNight", clip = Clip("RainAtNight", 40f) },
        };
        return go;
    }

    // The spider's jump blur, and its jump and landing sounds.
    public static void SpiderEffects(Spider spider)
    {
        GameObject blur = Obj("JumpBlur", spider.gameObject);
        blur.AddComponent<MeshRenderer>();
        spider.jump_blur = blur.AddComponent<SpiderJumpBlur>();
        spider.SFX_JumpLight.m_clipList = new[] { Clip("JumpLight", 0.4f) };
        spider.SFX_JumpStrong.m_clipList = new[] { Clip("JumpStrong", 0.6f) };
        spider.SFX_Landing.m_clipList = new[] { Clip("Landing", 0.3f), Clip("Landing2", 0.3f) };
    }

    public static void Dress(GameObject level, GamePlane garage, GamePlane loft, CameraManager camera)
    {
        // The area around the camera where LOD boxes stay active (narrower than the view), and the wider one where
        // effects do.
        LevelData data = level.GetComponent<LevelData>();
        data.LODAreaWidth = 1000f;
        data.LODAreaHeight = 1000f;
        data.CameraWideLODAreaWidth = 2400f;

        level.AddComponent<SetMusicPlaylist>().playlist_name = "CarriageHouse";
        SetLevelAmbientAudio ambience = level.AddComponent<SetLevelAmbientAudio>();
        ambience.CLEAR_DAY = "Birds";
        ambience.CLEAR_NIGHT = "Crickets";
        ambience.RAINY_DAY = "Rain";
        ambience.RAINY_NIGHT = "RainAtNight";
        level.AddComponent<SendAnalyticsEvent>().event_string = "LevelEntered:CarriageHouse";

        camera.gameObject.AddComponent<SetRenderPathByPlatform>();
        camera.gameObject.AddComponent<SetCameraSortingMode>().sortMode = TransparencySortMode.Orthographic;

        CreakyBoard(garage);
        Drip(garage);
        SnowGlobe(garage);
        TintedBeam(garage);
        Storm(level, loft);
        Lantern(garage);
        Leaves();

        Ant(GameObject.Find("INSECT_ANT").GetComponent<Insect>());
    }

    // The ant's steps sound as it sets off and stops, and it stops when it is outside the area around the camera.
    static void Ant(Insect ant)
    {
        InsectBehavior_Crawl crawl = ant.GetComponent<InsectBehavior_Crawl>();
        crawl.crawl_loop_audio.m_clipList = new[] { Clip("AntSteps", 1f) };
        crawl.crawl_idle_audio.m_clipList = new[] { Clip("AntStops", 0.5f) };
        GameObject lod = Obj("LODBox", ant.gameObject);
        BoxCollider2D box = lod.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = new Vector2(60f, 60f);
        ant.LOD_Box = lod.AddComponent<LODBox>();
    }

    // A 3D trigger on the floor: the spider's collider entering creaks the board, leaving creaks it back.
    static void CreakyBoard(GamePlane garage)
    {
        GameObject go = Obj("CreakyBoard", garage.gameObject);
        go.transform.localPosition = new Vector3(800f, 40f, 0f);
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(120f, 120f, 200f);
        Sound_Trigger sound = go.AddComponent<Sound_Trigger>();
        sound.m_On_Enter = Sounds(Clip("Creak", 0.5f), Clip("Creak2", 0.5f));
        sound.m_On_Exit = Sounds(Clip("CreakBack", 0.5f));
        sound.m_On_Stay = Sounds();
    }

    // Water from the ceiling runs down the right part of the garage wall and splashes on a wet patch of floor; the
    // last stretch is slower.
    static void Drip(GamePlane garage)
    {
        TSGraph path = Obj("DripPath", garage.gameObject).AddComponent<TSGraph>();
        TSGraphNode top = GraphNode(path, new Vector2(1200f, 900f));
        TSGraphNode middle = GraphNode(path, new Vector2(1200f, 500f));
        TSGraphNode bottom = GraphNode(path, new Vector2(1240f, 400f));
        Edge(path, top, middle).m_SpeedModifier = 2f;
        Edge(path, middle, bottom).m_SpeedModifier = 0.5f;
        path.root = top;
        path.MarkVersionUpdated();

        GameObject go = Obj("Drip", garage.gameObject);
        go.transform.position = new Vector3(1220f, 650f, 0f);
        DrippingWaterPathFX drip = go.AddComponent<DrippingWaterPathFX>();
        drip.startNode = top;
        drip.endNode = bottom;
        drip.dropRate = 0.5f;
        drip.drop = WaterDrop;
        drip.objectOnDestroy = Splash;
        drip.DestroyOnLowPerformanceDevices = true;

        GameObject wet = Obj("WetFloor", garage.gameObject);
        wet.transform.localPosition = new Vector3(1240f, 0f, 0f);
        wet.transform.localScale = new Vector3(4f, 1f, 1f);
        wet.AddComponent<SlipperySurfaceEffect>().m_BaseParticlePrefab = Spray;
    }

    // An FX path edge from start to end, the way the drop runs.
    static FXPathEdge Edge(TSGraph graph, TSGraphNode start, TSGraphNode end)
    {
        GameObject go = GraphEdge(graph, start, end).gameObject;
        Vector2 a = start.transform.position;
        Vector2 b = end.transform.position;
        go.transform.rotation = Quaternion.LookRotation(TSMath.RotateVector((b - a).normalized, 90f), (b - a).normalized);
        return go.AddComponent<FXPathEdge>();
    }

    // Flakes in a globe on a shelf: now and then their gravity turns and they rise for a while.
    static void SnowGlobe(GamePlane garage)
    {
        GameObject globe = Obj("SnowGlobe", garage.gameObject);
        globe.transform.localPosition = new Vector3(1400f, 400f, 0f);
        for (int i = 0; i < 3; i++)
        {
            GameObject flake = Obj("Flake" + i, globe);
            flake.transform.localPosition = new Vector3(i * 6f - 6f, 0f, 0f);
            Rigidbody2D body = flake.AddComponent<Rigidbody2D>();
            body.gravityScale = 0.05f;
            SnowGlobeParticle particle = flake.AddComponent<SnowGlobeParticle>();
            particle.reverseGTimeMIN = 2f;
            particle.reverseGTimeMAX = 4f;
            particle.reverseGDuration = 1.5f;
        }
    }

    // A beam whose mesh takes a colour per corner.
    static void TintedBeam(GamePlane garage)
    {
        GameObject go = Obj("TintedBeam", garage.gameObject);
        go.transform.localPosition = new Vector3(600f, 700f, 0f);
        go.AddComponent<MeshRenderer>();
        SetMeshVertexTintColor tint = go.AddComponent<SetMeshVertexTintColor>();
        tint.actualMesh = Grid(new Vector2(400f, 40f), 2, 2);
        tint.colors = new[] { Color.white, Color.white, new Color(0.6f, 0.4f, 0.2f), new Color(0.6f, 0.4f, 0.2f) };
    }

    // On a rainy day, the storm: the level's light, with lightning in the loft's window now and then (the light and
    // the window panes flash, one pane brighter each flash, and thunder plays), and rain on the screen.
    static void Storm(GameObject level, GamePlane loft)
    {
        GameObject go = Off("Storm", level);
        SetAmbientLightScript light = go.AddComponent<SetAmbientLightScript>();
        light.ambientLight = new Color(0.35f, 0.35f, 0.45f, 1f);
        LightningEffect lightning = GamePrefabs.Serialized(go.AddComponent<LightningEffect>());
        lightning.m_AmbientLightScript = light;
        lightning.m_LightningOccurenceRange = new Vector2(2f, 6f);
        lightning.m_LightningEffectTimeRange = new Vector2(0.2f, 0.3f);
        lightning.lightningColor = new Color(0.9f, 0.9f, 1f, 1f);
        GameObject window = Obj("LoftWindow", loft.gameObject);
        window.transform.localPosition = new Vector3(800f, 250f, 0f);
        lightning.sprites = new[] { Pane("WindowFrame", window) };
        lightning.randoSprites = new[] { Pane("LeftPane", window), Pane("RightPane", window) };
        lightning.SFX_Thunder.m_clipList = new[] { Clip("Thunder", 3f), Clip("Thunder2", 4f) };
        go.AddComponent<AudioSource>();

        GameObject rain = Off("RainOnScreen", level);
        // The screen's lower left corner in the UI camera's space, where the drops are placed from.
        rain.transform.position = new Vector3(-Screen.width * 0.5f, -Screen.height * 0.5f, 0f);
        RainScreenEffect effect = rain.AddComponent<RainScreenEffect>();
        effect.spriteOptions = new[] { RainDrop };
        effect.acceleration = new Vector2(0f, -20f);
        effect.MINparticleLifeTime = 2f;
        effect.MAXparticleLifeTime = 4f;
        effect.rate = 0.5f;
        effect.maxOnScreen = 6;

        ActivateByCurrentConditionsRunTime rainy = Obj("StormDressing", level).AddComponent<ActivateByCurrentConditionsRunTime>();
        rainy.Clear_doAction = false;
        rainy.deactiveIfConditionsDontMatch = true;
        rainy.toActivate = new[] { go, rain };
    }

    static LightningEffect.LightningEffectTk2DSprite Pane(string name, GameObject window)
    {
        tk2dSprite sprite = Obj(name, window).AddComponent<tk2dSprite>();
        sprite.color = new Color(0.3f, 0.3f, 0.4f, 1f);
        return new LightningEffect.LightningEffectTk2DSprite { sprite = sprite, noLightningTint = sprite.color, fullLightningTint = Color.white };
    }

    // A lantern whose flare flickers.
    static void Lantern(GamePlane garage)
    {
        GameObject go = Obj("Lantern", garage.gameObject);
        go.transform.localPosition = new Vector3(400f, 300f, 0f);
        go.AddComponent<LensFlare>();
        OscillateFlareIntensity flicker = go.AddComponent<OscillateFlareIntensity>();
        flicker.m_Amplitude = 0.3f;
        flicker.m_Frequency = 0.25f;
    }

    // Leaves over the screen's lower left corner, in the UI camera's space: they fade where the spider or an insect
    // of the room shows under them.
    static void Leaves()
    {
        GameObject go = Obj("ForegroundLeaves");
        go.transform.position = new Vector3(-Screen.width * 0.25f, -Screen.height * 0.25f, 0f);
        go.AddComponent<MeshFilter>().sharedMesh = Grid(new Vector2(Screen.width * 0.5f, Screen.height * 0.5f), 11, 7);
        go.AddComponent<tk2dSprite>();
        go.AddComponent<SetVertexColorSeeThroughGameObjects>().uiCamera = GameObject.FindWithTag("tk2dCamera").GetComponent<tk2dCamera>();
    }

    // A flat mesh of columns x rows vertices spread over size, centred on its object.
    static Mesh Grid(Vector2 size, int columns, int rows)
    {
        var vertices = new Vector3[columns * rows];
        for (int y = 0; y < rows; y++)
        {
            for (int x = 0; x < columns; x++)
            {
                vertices[y * columns + x] = new Vector3(size.x * (x / (columns - 1f) - 0.5f), size.y * (y / (rows - 1f) - 0.5f), 0f);
            }
        }
        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        return mesh;
    }

    static AudioGroup Sounds(params AudioClip[] clips)
    {
        return new AudioGroup { m_clipList = clips };
    }

    // A silent clip of the given length.
    static AudioClip Clip(string name, float seconds)
    {
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }
}
