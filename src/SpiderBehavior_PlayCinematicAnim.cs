/*
 * Plays a cinematic animation with the spider facing right, optionally gliding it toward a
 * destination transform through a smooth interpolator, then hands control onward. It exits when
 * the animation finishes, or, when BehaviorTime is positive, when that timer runs out whatever the
 * animation state. Exiting enables NextBehavior if one is set and otherwise returns the spider to
 * its default behavior; Finish activates an optional object.
 */
using UnityEngine;

public class SpiderBehavior_PlayCinematicAnim : SpiderBehavior
{
    public AnimInfo AnimToPlay;
    public SpiderBehavior NextBehavior;
    public Transform AnimDestination;
    public float BehaviorTime; // Can be set to turn off the cinematic regardless of whether or not the anim clip is finished. Set <= zero to ignore this option

    private float behavior_timer;
    private bool bOnTimer;

    private bool bHasDestination;

    public GameObject ActivateWhenDone;

    private SmoothInterpolator2D PositionInterpolator = new SmoothInterpolator2D();
    public float PositionInterpTime = 1f;
    public INTERP PositionInterpType = INTERP.Deceleration;

    public override void Init()
    {
        GetSpider().SetOrientation(Vector2.right,Vector2.up);
        GetSpider().StartAnim(AnimToPlay);

        // Times at or below 0.0001 count as unset, so the end of the animation decides when to
        // exit.
        if(BehaviorTime > 0.0001f)
        {
            behavior_timer = BehaviorTime;
            bOnTimer = true;
        }
        else
        {
            bOnTimer = false;
        }

        if(AnimDestination != null)
        {
            bHasDestination = true;
            Vector2 end_position = AnimDestination.transform.position;
            // Starts from the spider's current position, so the glide takes PositionInterpTime
            // seconds from wherever the cinematic begins.
            PositionInterpolator.Setup(GetSpider().Position2, end_position, PositionInterpTime, PositionInterpType);
        }
    }

    public override void UpdateBehavior(float deltaTime)
    {
        if(!bOnTimer)
        {
            if(bHasDestination)
            {
                PositionInterpolator.Interpolate(deltaTime);
                GetSpider().transform.position = PositionInterpolator.GetValue();
            }
            if(GetSpider().IsCurrentAnimFinished())
            {
                ExitBehavior();
            }
            return;
        }

        behavior_timer -= deltaTime;
        // In timed mode the animation's end is ignored, and the interpolation is not stepped on
        // the exit frame.
        if(behavior_timer < 0f)
        {
            ExitBehavior();
            return;
        }

        if(bHasDestination)
        {
            PositionInterpolator.Interpolate(deltaTime);
            GetSpider().transform.position = PositionInterpolator.GetValue();
        }
    }

    private void ExitBehavior()
    {
        if(NextBehavior != null)
        {
            NextBehavior.enabled = true;
        }
        else
        {
            GetSpider().ReturnToDefaultBehavior();
        }
    }

    public override void Finish()
    {
        if(ActivateWhenDone != null)
        {
            ActivateWhenDone.SetActive(true);
        }
    }
}
