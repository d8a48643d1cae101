/*
 * Makes an insect fly away when any spider comes close, or fly back home along the navigation
 * graph when a caller sets bUseToReturnHomeImmediately. ShouldActivate picks the spider and has to
 * run before Init. Init then plans either a straight flight to an open point away from that
 * spider, or a graph path home. UpdateBehavior moves the insect along that plan each frame until
 * it arrives, then passes control on.
 */
using UnityEngine;

/// <summary>
/// Flies the insect away from a spider that comes within dodge_distance or, when
/// bUseToReturnHomeImmediately is set, back along the navigation graph to its home location. Then
/// it hands over to post_dodge_behavior, or to the default.
/// </summary>
public class InsectBehavior_Dodge : InsectBehavior
{
    public float dodge_distance = 100f;
    public float dodge_flight_distance = 200f;
    public float max_speed = 300f;
    public float acceleration = 800f;
    public float rotation_deg_per_second = 720f;
    public InsectBehavior post_dodge_behavior;

    [HideInInspector]
    public bool bUseToReturnHomeImmediately = false;

    Spider dodge_target;
    Vector2 dodge_destination;
    float current_speed;
    /// <summary>
    /// This is the distance from the destination at which a straight flight counts as arrived.
    /// </summary>
    float close_enough_dist = 10f;

    public override bool ShouldActivate()
    {
        foreach (Spider spider in GameEngine.Singleton.CurrentLevelData.AllSpiders)
        {
            // Comparing squared distances avoids a square root: with dodge_distance 100, a spider
            // within 10000 squared units triggers the dodge. The first spider in range is chosen,
            // not the nearest one.
            if ((spider.Position2 - GetInsect().Position2).sqrMagnitude < dodge_distance * dodge_distance)
            {
                dodge_target = spider;
                return true;
            }
        }

        return false;
    }

    public override void Init()
    {
        base.Init();

        GetInsect().TurnOffJitter();
        GetInsect().ResetRotation();
        GetInsect().CurrentGraphEdge = null;
        ResetFlight();
        // The flight starts from rest, and UpdateBehavior raises the speed by acceleration up to
        // max_speed.
        current_speed = 0f;

        if (bUseToReturnHomeImmediately)
        {
            dodge_destination = GetInsect().HomeLocation;
            Pathfinder_Reset();
            Pathfinder_InitData(max_speed, acceleration, rotation_deg_per_second);
            Pathfinder_FindPath(dodge_destination);
        }
        else
        {
            // This uses the spider stored by ShouldActivate, so Init on this path needs that call
            // to have set dodge_target first.
            Vector2 away_dir = GetInsect().Position2 - dodge_target.Position2;
            away_dir.Normalize();

            TSPlaneEdgeHitInfo hit;
            dodge_destination = GetOpenLocationInDirection(GetInsect().BaseLocation, away_dir, dodge_flight_distance, GetInsect().Radius * 1.5f, out hit);
        }

        GetInsect().OrientToFaceLocation(dodge_destination);
    }

    public override void UpdateBehavior(float deltaTime)
    {
        bool arrived;
        if (bUseToReturnHomeImmediately)
        {
            arrived = Pathfinder_FollowPath(deltaTime);
        }
        else
        {
            current_speed = CalculateMoveSpeed(deltaTime, current_speed, acceleration, max_speed);
            arrived = FlyToPoint(deltaTime, dodge_destination, current_speed, rotation_deg_per_second, close_enough_dist);
        }

        if (arrived)
        {
            // The home flag lasts for one trip, and clearing it makes the next dodge flee the
            // spider again.
            bUseToReturnHomeImmediately = false;
            if (post_dodge_behavior != null)
            {
                post_dodge_behavior.enabled = true;
            }
            else
            {
                GetInsect().ReturnToDefaultBehavior();
            }
        }
    }
}
