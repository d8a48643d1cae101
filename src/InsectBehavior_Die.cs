using UnityEngine;

/// <summary>
/// Ends the insect: it can no longer be caught or tackled, plays its init sound and animation,
/// and is destroyed after time_before_destroy seconds.
/// </summary>
public class InsectBehavior_Die : InsectBehavior
{
    public float time_before_destroy = 0f;

    public override void Init()
    {
        base.Init();

        GetInsect().ImmuneToWeb = true;
        GetInsect().can_be_tackled = false;
        Destroy(gameObject, time_before_destroy);
    }
}
