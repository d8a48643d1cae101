// The game's prefabs that the levels hold: the spider with its silk-thread and web prefabs, and the insects. Art is a
// blank placeholder: one skeleton data asset that answers every animation name, named blank clips, no materials.
using System;
using System.Reflection;
using UnityEngine;

public static class GamePrefabs
{
    static SkeletonDataAsset s_Skeleton;
    static SilkThread s_SilkThread;
    static SpiderWeb s_SpiderWeb;
    static GameObject s_DeathTheme;

    // The placeholder skeleton of every spider and insect.
    public static SkeletonDataAsset Skeleton
    {
        get
        {
            if (s_Skeleton == null)
            {
                s_Skeleton = ScriptableObject.CreateInstance<SkeletonDataAsset>();
                s_Skeleton.name = "PlaceholderSkeleton";
            }
            return s_Skeleton;
        }
    }

    // The player's spider, placed in a level: tagged Spider on the Spider layer, with its behaviours (walking first,
    // the others switched on by the spider), a trigger circle and a kinematic body for the insects' 2D contacts, and
    // a child sphere for the 3D triggers, which look at its parent.
    public static Spider Spider(Vector3 position, GameObject parent = null)
    {
        GameObject go = Build.Obj("Spider", parent, "Spider");
        go.layer = LayerMask.NameToLayer("Spider");
        go.transform.position = position;
        go.AddComponent<Rigidbody2D>().isKinematic = true;
        go.AddComponent<CircleCollider2D>().isTrigger = true;
        go.GetComponent<CircleCollider2D>().radius = 24f;
        Build.Obj("Collider3D", go).AddComponent<SphereCollider>().radius = 24f;

        SkeletonAnimation side = Skeleton3D("SKELETON_Side", go, true);
        SkeletonAnimation top = Skeleton3D("SKELETON_Top", go, false);
        Build.Obj("AudioSourcePool", go).AddComponent<AudioSourcePool>();
        GameObject trails = Build.Obj("PowerUpTrails", go);
        trails.SetActive(false);

        // The input comes first: its one-frame flags are set in its Update, read by the behaviours in the spider's
        // Update and cleared in its LateUpdate.
        go.AddComponent<SpiderInput>();
        Spider spider = Serialized(go.AddComponent<Spider>());
        spider.SKELETON_Side = side;
        spider.SKELETON_Top = top;
        spider.ANIM_Default = Anim(side, "idle", true);
        spider.ANIM_TacklePose = Anim(side, "tackle", false);
        spider.power_up_trails = trails.AddComponent<TrailRenderer>();
        LevelEffects.SpiderEffects(spider);
        spider.m_SilkThreadPrefab = SilkThreadPrefab;
        spider.m_SpiderWebPrefab = SpiderWebPrefab;
        spider.DeathThemePrefab = DeathThemePrefab;
        spider.SFX_HighFive.m_clipList = new[] { AudioClip.Create("HighFive", 22050, 1, 44100, false) };

        SpiderBehavior_Walking walking = Serialized(go.AddComponent<SpiderBehavior_Walking>());
        walking.IdleAnim = Anim(side, "idle", true);
        walking.WalkCycleAnim = Anim(side, "walk", true);
        walking.LandingAnim = Anim(side, "land", false);
        walking.CrouchAnim = Anim(side, "crouch", true);
        walking.LookAroundAnim = Anim(side, "look_around", true);
        SpiderBehavior_Falling falling = Behaviour<SpiderBehavior_Falling>(go);
        falling.ScrambleAnim = Anim(side, "scramble", true);
        falling.JumpCycleAnim = Anim(side, "jump", true);
        Behaviour<SpiderBehavior_SpinningSilk>(go).JumpCycleAnim = Anim(side, "jump", true);
        SpiderBehavior_WebCrawl crawl = Behaviour<SpiderBehavior_WebCrawl>(go);
        crawl.CrawlIdleAnim = Anim(side, "web_idle", true);
        crawl.CrawlCycleAnim = Anim(side, "web_crawl", true);
        crawl.WebAnchorAnim = Anim(side, "web_anchor", false);
        crawl.LookAroundAnim = Anim(side, "look_around", true);
        Behaviour<SpiderBehavior_Death>(go).DeathAnimation = Anim(side, "death", false);
        SpiderBehavior_PlayCinematicAnim cinematic = Behaviour<SpiderBehavior_PlayCinematicAnim>(go);
        cinematic.AnimToPlay = Anim(side, "emerge", false);
        cinematic.BehaviorTime = 1f;
        SpiderBehavior_TopDownCrawl top_crawl = Behaviour<SpiderBehavior_TopDownCrawl>(go);
        top_crawl.IdleAnim = Anim(top, "idle", true);
        top_crawl.CrawlCycleAnim = Anim(top, "walk", true);
        Behaviour<SpiderBehavior_TopDownJump>(go).JumpAnim = Anim(top, "jump", false);
        SpiderBehavior_TopDownKnockback knockback = Behaviour<SpiderBehavior_TopDownKnockback>(go);
        knockback.KnockbackAnim = Anim(top, "knockback", false);
        knockback.priority = 1;
        return spider;
    }

    // A crawling insect placed in a level: it finds the floor below it and walks along the surface graph.
    public static Insect CrawlingInsect(string type_id, Vector3 position, GameObject parent = null)
    {
        GameObject go = Build.Obj(type_id, parent);
        go.transform.position = position;
        go.AddComponent<CircleCollider2D>().radius = 12f;
        SkeletonAnimation skeleton = Skeleton3D("Skeleton", go, true);
        Build.Obj("AudioSourcePool", go).AddComponent<AudioSourcePool>();

        Insect insect = Serialized(go.AddComponent<Insect>());
        insect.insect_type_id = type_id;
        insect.m_Size = 40f;
        insect.m_SilkValue = 2;
        insect.m_ScoreValue = 100;
        insect.can_be_tackled = true;
        insect.ANIM_Knockback = Anim(skeleton, "knockback", false);

        InsectBehavior_Crawl crawl = Serialized(go.AddComponent<InsectBehavior_Crawl>());
        crawl.crawl_distance_min = 100f;
        crawl.crawl_distance_max = 300f;
        crawl.crawl_idle_anim_info = Anim(skeleton, "idle", true);
        crawl.crawl_loop_anim_info = Anim(skeleton, "walk", true);
        return insect;
    }

    // The thread the spider spins, with the soft-body strand it leaves when it breaks.
    static SilkThread SilkThreadPrefab
    {
        get
        {
            if (s_SilkThread == null)
            {
                s_SilkThread = EngineHost.Asset(() =>
                {
                    GameObject go = new GameObject("SilkThread");
                    go.tag = "SilkThread";
                    go.AddComponent<LineRenderer>();
                    SilkThread thread = Serialized(go.AddComponent<SilkThread>());
                    thread.sharedMesh = new Mesh();
                    thread.sharedMaterial = new Material((Shader)null);

                    GameObject broken = new GameObject("BrokenThread");
                    broken.AddComponent<LineRenderer>();
                    thread.m_BrokenThread = broken.AddComponent<SoftBodyThread>();
                    broken.AddComponent<SoftBodyThreadLineRenderer>();
                    return thread;
                });
            }
            return s_SilkThread;
        }
    }

    static SpiderWeb SpiderWebPrefab
    {
        get
        {
            if (s_SpiderWeb == null)
            {
                s_SpiderWeb = EngineHost.Asset(() =>
                {
                    GameObject go = new GameObject("SpiderWeb");
                    go.AddComponent<MeshFilter>();
                    go.AddComponent<MeshRenderer>();
                    SpiderWebRenderer renderer = Serialized(go.AddComponent<SpiderWebRenderer>());
                    renderer.radial_thread_material = new Material((Shader)null);
                    renderer.spiral_thread_material = new Material((Shader)null);
                    renderer.web_background_material = new Material((Shader)null);
                    return Serialized(go.AddComponent<SpiderWeb>());
                });
            }
            return s_SpiderWeb;
        }
    }

    // The music sting of a death: a blank placeholder.
    static GameObject DeathThemePrefab
    {
        get
        {
            if (s_DeathTheme == null)
            {
                s_DeathTheme = EngineHost.Asset(() => new GameObject("DeathTheme"));
            }
            return s_DeathTheme;
        }
    }

    public static SkeletonAnimation Skeleton3D(string name, GameObject parent, bool active)
    {
        GameObject go = Build.Obj(name, parent);
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>();
        SkeletonAnimation skeleton = go.AddComponent<SkeletonAnimation>();
        skeleton.skeletonDataAsset = Skeleton;
        go.SetActive(active);
        return skeleton;
    }

    // A behaviour that the spider switches on when it needs it.
    public static T Behaviour<T>(GameObject go) where T : Behaviour
    {
        T behaviour = Serialized(go.AddComponent<T>());
        behaviour.enabled = false;
        return behaviour;
    }

    public static AnimInfo Anim(SkeletonAnimation skeleton, string name, bool looping)
    {
        return new AnimInfo { Skeleton = skeleton, AnimName = name, bLooping = looping };
    }

    // The silk an insect takes from a spider it touches: Insect's private inspector value spider_damage_on_touch.
    public static void DamageOnTouch(Insect insect, int silk)
    {
        typeof(Insect).GetField("spider_damage_on_touch", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(insect, silk);
    }

    // As Unity's serializer does for a component of a scene or prefab, the fields of a [Serializable] class type
    // (sound groups, animation infos...) hold an instance, never null.
    public static T Serialized<T>(T component) where T : Component
    {
        for (Type t = component.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                Type ft = f.FieldType;
                if (serialized && !f.IsDefined(typeof(NonSerializedAttribute), false) && f.GetValue(component) == null && ft.IsClass
                    && !typeof(UnityEngine.Object).IsAssignableFrom(ft) && ft.IsDefined(typeof(SerializableAttribute), false)
                    && ft.GetConstructor(Type.EmptyTypes) != null)
                {
                    f.SetValue(component, Activator.CreateInstance(ft));
                }
            }
        }
        return component;
    }
}
