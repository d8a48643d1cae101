// What the rooms and surfaces of the carriage house need beyond its garage and loft: the arrows that point the way
// through each teleport, and another room, the attic, through a teleport high on the garage's right wall (a spider back
// from the loft stands in the corner below it and can walk up the wall; no jump or thread from the floor reaches it).
// The attic's ceiling slopes down to the right; the spider arrives on a beam (a surface with two dead ends) that lights
// a lamp at its right end; a peg on the ceiling right of the beam switches the beam off as the spider walks over it,
// which breaks the threads tied to the beam; a low press (a surface graph that can move) crushes a spider that walks
// under it and sends it to a respawn point, from which it falls through a trigger that slows jumps; the floor's left
// corner simplifies movement. The way back from the beam leads to the middle of the garage's floor.
using UnityEngine;

public static class LevelRooms
{
    public static void CarriageHouse(GamePlane garage, TeleportSpiderTrigger to_loft, TeleportSpiderTrigger to_garage)
    {
        Arrow(to_loft);
        Arrow(to_garage);

        float width = LevelScenes.RoomWidth;
        Vector2 origin = new Vector2(width * 4.5f, 0f);
        GamePlane attic = LevelScenes.Plane("Attic", origin, new Vector2(width, LevelScenes.RoomHeight));
        attic.compass_direction = CompassDirection.NORTH;
        attic.trackAnalyticsVisitedPlane = true;
        attic.m_SpiderPaths.Add(LevelScenes.Graph("Spider Path 0", attic, new[] {
            origin, origin + new Vector2(width, 0f), origin + new Vector2(width, 500f),
            origin + new Vector2(0f, LevelScenes.RoomHeight) }));
        attic.m_SpiderPaths.Add(LevelScenes.Graph("Spider Path 1", attic, new[] {
            origin + new Vector2(100f, 300f), origin + new Vector2(700f, 300f) }, false));

        TeleportSpiderTrigger to_attic = LevelScenes.Teleport("ToAttic", garage, new Vector2(width - 60f, 780f),
            TransitionDirection.UP);
        TeleportSpiderTrigger from_attic = LevelScenes.Teleport("FromAttic", attic, new Vector2(200f, 400f),
            TransitionDirection.LEFT);
        to_attic.m_DestinationTrigger = from_attic;
        from_attic.m_DestinationTrigger = Point("FromAtticLanding", garage, new Vector2(1200f, 60f));
        Arrow(to_attic);
        Arrow(from_attic);

        SpiderActivateTrigger lamp_switch = Box2D("LampSwitch", attic, new Vector2(620f, 330f), new Vector2(60f, 80f))
            .gameObject.AddComponent<SpiderActivateTrigger>();
        lamp_switch.ToActivate = new[] { Build.Off("Lamp", attic.gameObject) };
        Build.Text("LampLight", lamp_switch.ToActivate[0], "The lamp lights the attic.");
        lamp_switch.ToActivateUIInterpolators = new GameObject[0];

        SpiderActivateTrigger beam_peg = Box2D("BeamPeg", attic, new Vector2(1000f, 630f), new Vector2(60f, 80f))
            .gameObject.AddComponent<SpiderActivateTrigger>();
        beam_peg.ActuallyDeactivate = true;
        beam_peg.ToActivate = new[] { attic.m_SpiderPaths[1].GetEdgeForIndex(0, null).gameObject };
        beam_peg.ToActivateUIInterpolators = new GameObject[0];

        GameObject corner = Build.Obj("CornerVolume", attic.gameObject);
        corner.transform.localPosition = new Vector2(100f, 60f);
        BoxCollider corner_box = corner.AddComponent<BoxCollider>();
        corner_box.isTrigger = true;
        corner_box.size = new Vector3(200f, 120f, 200f);
        corner.AddComponent<SimplifyMovementVolume>();

        TeleportSpiderTrigger respawn = Point("Respawn", attic, new Vector2(900f, 600f));
        Box2D("SlowFall", attic, new Vector2(900f, 300f), new Vector2(200f, 100f))
            .gameObject.AddComponent<SlowSpiderJumpTrigger>();

        // A wedge-shaped press, walked from outside (clockwise): its underside is a little above the floor.
        TSGraph press = LevelScenes.Graph("Press", attic, new[] {
            origin + new Vector2(1100f, 8f), origin + new Vector2(1300f, 200f), origin + new Vector2(1300f, 8f) });
        press.gameObject.AddComponent<DynamicSpiderPath>().m_TeleportSpiderWhenNotDead = respawn;
        attic.m_SpiderPaths.Add(press);
    }

    // The arrow of a teleport: it turns to the way through while a spider is near (the trigger box, half as wide
    // again as the teleport's).
    static void Arrow(TeleportSpiderTrigger teleport)
    {
        LevelTransitionArrow arrow = Build.Obj("Arrow", teleport.gameObject).AddComponent<LevelTransitionArrow>();
        arrow.arrow_rotator = Build.Obj("ArrowRotator", arrow.gameObject);
        GameObject region = Build.Obj("ArrowRegion", arrow.gameObject);
        region.AddComponent<BoxCollider2D>().isTrigger = true;
        region.AddComponent<LevelTransitionArrowAnimationTrigger2D>().parent = arrow;
    }

    // A teleport's arrival point without a volume: nothing is sent on from it.
    static TeleportSpiderTrigger Point(string name, GamePlane plane, Vector2 local_position)
    {
        TeleportSpiderTrigger point = Build.Obj(name, plane.gameObject).AddComponent<TeleportSpiderTrigger>();
        point.transform.localPosition = local_position;
        point.m_AssociatedPlane = plane;
        return point;
    }

    // A 2D trigger box in the room.
    static BoxCollider2D Box2D(string name, GamePlane plane, Vector2 local_position, Vector2 size)
    {
        GameObject go = Build.Obj(name, plane.gameObject);
        go.transform.localPosition = local_position;
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = size;
        return box;
    }
}
