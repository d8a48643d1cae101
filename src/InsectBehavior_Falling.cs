using UnityEngine;

/// <summary>
/// Drops the insect under gravity, keeping the motion it had, until it hits a surface. A crawler
/// then crawls on in the direction it fell; other insects return to their default behaviour.
/// </summary>
public class InsectBehavior_Falling : InsectBehavior
{
    public float post_stasis_jump_speed = 300f;
    public float max_fall_speed = 1000f;

    Vector2 fall_velocity;
    float behavior_start_time;

    public override void Init()
    {
        base.Init();

        GetInsect().TurnOffJitterImmediate();
        GetInsect().CurrentGraphEdge = null;
        fall_velocity = GetInsect().ActualVelocity;
        behavior_start_time = Time.time;
    }

    public void ActivateWithJumpDirection_PostStasis(Vector2 jump_dir)
    {
        SetOwnerBehavior(GetType());
        fall_velocity = jump_dir * post_stasis_jump_speed;
    }

    public override void UpdateBehavior(float deltaTime)
    {
        fall_velocity += GameEngine.Singleton.Gravity * deltaTime;
        if (fall_velocity.magnitude > max_fall_speed)
        {
            fall_velocity = fall_velocity.normalized * max_fall_speed;
        }

        Vector2 fall_dir = fall_velocity.normalized;
        Vector2 old_pos = GetInsect().BaseLocation;
        Vector2 new_pos = old_pos + fall_velocity * deltaTime;

        // The check reaches one ground radius further, so the insect lands with its body outside
        // the surface.
        TSPlaneEdgeHitInfo hit;
        byte result = GetGamePlane().LineCheck(out hit, old_pos, new_pos + fall_dir * GetInsect().GroundRadius, 0f, CollisionType.Blocking);
        if ((result & (byte)HitCode.Solid) != 0)
        {
            Land(hit);
            return;
        }

        GetInsect().BaseLocation = new_pos;
        GetInsect().AlignWithFallDirection(fall_dir);
    }

    void Land(TSPlaneEdgeHitInfo hit)
    {
        GetInsect().PositionOnGraphEdge(hit);

        InsectBehavior_Crawl crawl = GetComponent<InsectBehavior_Crawl>();
        if (crawl)
        {
            crawl.SetRelativeMoveDir(fall_velocity.x > 0f ? RelativeMove.Right : RelativeMove.Left);
            crawl.start_moving_immediately = true;
            SetOwnerBehavior(crawl.GetType());
        }
        else
        {
            GetInsect().ReturnToDefaultBehavior();
        }
    }

    public float GetBehaviorExecutionTime()
    {
        return Time.time - behavior_start_time;
    }

    // A spider bounced off the falling insect: the bounce window starts over.
    public void NotifySpiderBounceTackle()
    {
        behavior_start_time = Time.time;
    }

    public override void NotifySpiderPush(Vector2 push_dir)
    {
        fall_velocity += push_dir;
    }
}
