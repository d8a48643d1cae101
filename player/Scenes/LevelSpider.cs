// The spider's den in the carriage house: a third room, reached one way by a teleport at the right end of the loft's
// floor. From where the spider arrives, a slippery slope rises at the left; at the right a trigger plays the spider's
// cinematic, and a biting ant crawls beyond it. The skin selector's buttons stand in the level.
using UnityEngine;

public static class LevelSpider
{
    public static readonly Vector2 DenOrigin = new Vector2(LevelScenes.RoomWidth * 3f, 0f);
    public const float ArrivalX = 800f;
    public const int BiteSilk = 20;

    public static void Den(GamePlane loft)
    {
        GamePlane den = LevelScenes.Plane("Den", DenOrigin, new Vector2(LevelScenes.RoomWidth, LevelScenes.RoomHeight));
        den.compass_direction = CompassDirection.EAST;
        den.trackAnalyticsVisitedPlane = true;
        TSGraph graph = LevelScenes.Graph("Spider Path 0", den, new[] {
            DenOrigin + new Vector2(300f, 0f), DenOrigin + new Vector2(LevelScenes.RoomWidth, 0f),
            DenOrigin + new Vector2(LevelScenes.RoomWidth, LevelScenes.RoomHeight), DenOrigin + new Vector2(0f, LevelScenes.RoomHeight),
            DenOrigin + new Vector2(0f, 300f) });
        den.m_SpiderPaths.Add(graph);
        TSGraphEdge[] edges = graph.GetAllEdges();
        edges[edges.Length - 1].GetComponent<SpiderCollisionGraphEdge>().m_CollisionType = CollisionType.Blocking | CollisionType.Slippery;

        // The arrival point has no volume: nothing sends the spider back.
        TeleportSpiderTrigger arrival = Build.Obj("Arrival", den.gameObject).AddComponent<TeleportSpiderTrigger>();
        arrival.transform.localPosition = new Vector2(ArrivalX, 60f);
        arrival.m_AssociatedPlane = den;
        LevelScenes.Teleport("ToDen", loft, new Vector2(LevelScenes.RoomWidth - 60f, 60f), TransitionDirection.RIGHT).m_DestinationTrigger = arrival;

        // The cinematic moves the spider a little further right, over the trigger.
        GameObject cinematic = Build.Obj("Cinematic", den.gameObject);
        cinematic.SetActive(false);
        cinematic.AddComponent<CinematicSpiderMovement>().destination = Build.Obj("CinematicDestination", den.gameObject).transform;
        cinematic.GetComponent<CinematicSpiderMovement>().destination.localPosition = new Vector2(1150f, 24f);
        GameObject trigger = Build.Obj("CinematicTrigger", den.gameObject);
        trigger.transform.localPosition = new Vector2(1000f, 60f);
        BoxCollider box = trigger.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(40f, 120f, 200f);
        SpiderActivateTrigger activate = trigger.AddComponent<SpiderActivateTrigger>();
        activate.ToActivate = new[] { cinematic };
        activate.ToActivateUIInterpolators = new GameObject[0];

        Insect ant = GamePrefabs.CrawlingInsect("INSECT_ANT", DenOrigin + new Vector2(1400f, 100f), den.gameObject);
        ant.name = "BitingAnt";
        ant.can_be_tackled = false;
        GamePrefabs.DamageOnTouch(ant, BiteSilk);
        InsectBehavior_Crawl crawl = ant.GetComponent<InsectBehavior_Crawl>();
        crawl.CanDamageSpider = true;
        crawl.crawl_distance_min = 50f;
        crawl.crawl_distance_max = 100f;

        GameObject selector = Build.Obj("SkinSelector");
        SkinButton("SkinNextButton", selector, true);
        SkinButton("SkinPreviousButton", selector, false);
    }

    static void SkinButton(string name, GameObject parent, bool next)
    {
        GameObject go = Build.Obj(name, parent);
        go.AddComponent<tk2dUIItem>();
        go.AddComponent<SpiderSkinSelectButton>().select_next = next;
    }
}
