// What the silk jobs need in the carriage house's loft: a gnat hovering where three threads spun between its floor
// and its ceiling close a web around it, and below it a dragonfly that tears the web later closed around it.
using UnityEngine;

public static class LevelSilk
{
    public static void Loft(GamePlane loft)
    {
        HoveringInsect("INSECT_GNAT", loft, new Vector3(2826f, 200f, 0f));
        InsectBehavior_Trapped tearing = HoveringInsect("INSECT_DRAGONFLY", loft, new Vector3(2825f, 60f, 0f));
        tearing.can_break_out = true;
        tearing.destroy_web_on_break_out = true;
        tearing.break_out_time = 6f;
        tearing.m_ImmuneToEatingTime = 60f;
    }

    // An insect that hovers a little to either side of its place: threads fly past it (it cannot be tackled), a web
    // closed around it traps it, and once trapped the spider can eat it; after breaking out it hovers again.
    static InsectBehavior_Trapped HoveringInsect(string type_id, GamePlane plane, Vector3 position)
    {
        GameObject go = Build.Obj(type_id, plane.gameObject);
        go.transform.position = position;
        go.AddComponent<CircleCollider2D>().radius = 8f;
        SkeletonAnimation skeleton = Build.Obj("Skeleton", go).AddComponent<SkeletonAnimation>();
        skeleton.skeletonDataAsset = GamePrefabs.Skeleton;
        Build.Obj("AudioSourcePool", go).AddComponent<AudioSourcePool>();

        Insect insect = GamePrefabs.Serialized(go.AddComponent<Insect>());
        insect.insect_type_id = type_id;
        insect.m_Size = 16f;
        insect.m_SilkValue = 2;
        insect.m_ScoreValue = 50;
        insect.find_ground_direction = Insect.FindGroundDirection.UNDEFINED;

        InsectBehavior_Hover hover = GamePrefabs.Serialized(go.AddComponent<InsectBehavior_Hover>());
        hover.hover_distance = 5f;
        InsectBehavior_Trapped trapped = GamePrefabs.Serialized(go.AddComponent<InsectBehavior_Trapped>());
        trapped.m_ImmuneToEatingTime = 0.5f;
        trapped.post_break_out_behavior = hover;
        trapped.enabled = false;
        return trapped;
    }
}
