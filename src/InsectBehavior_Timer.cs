using UnityEngine;

/// <summary>
/// Runs for behavior_time seconds, then enables post_timer_behavior. While it runs it overrides
/// can_be_tackled and restores it in Finish.
/// </summary>
public class InsectBehavior_Timer : InsectBehavior
{
    public float behavior_time = 5.0f;
    private float timer;
    public InsectBehavior post_timer_behavior;
    public bool make_tackleable;
    private bool was_tackleable;

    public override void Init()
    {
        base.Init();

        // set timer
        timer = behavior_time;

        // set can_be_tackled to the value we were given, so the insect becomes tackleable or intangible (for breakout behaviors)
        was_tackleable = this.GetInsect().can_be_tackled;
        // The previous value is saved first so that Finish can put it back.
        this.GetInsect().can_be_tackled = make_tackleable;
    }

    public override void UpdateBehavior(float deltaTime)
    {
        base.UpdateBehavior(deltaTime);
        
        // decrement timer
        this.timer -= Time.deltaTime;

        // start next behavior when this is finished...
        if (this.timer <= 0)
        {
            // post_timer_behavior must be assigned. It is re-enabled on every update while the
            // timer stays at or below zero, until this behaviour stops running.
            this.post_timer_behavior.enabled = true;
        }
    }

    public override void Finish()
    {
        // restore can_be_tackled - please do not allow a super tackleable insect into any non-tackling phases of the game
        this.GetInsect().can_be_tackled = was_tackleable;
    }

}
