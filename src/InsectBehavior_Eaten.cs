using UnityEngine;

/// <summary>
/// Lets a spider devour the insect by touching it while activate_on_spider_touch is set (see
/// Insect.SetVulnerability).
/// </summary>
public class InsectBehavior_Eaten : InsectBehavior
{
    public bool activate_on_spider_touch = false;

    Spider eater;

    void OnTriggerStay2D(Collider2D other)
    {
        CheckForActivationOnTouch(other.gameObject);
    }

    void OnCollisionStay2D(Collision2D other)
    {
        CheckForActivationOnTouch(other.gameObject);
    }

    void CheckForActivationOnTouch(GameObject other)
    {
        if (!activate_on_spider_touch)
        {
            return;
        }

        eater = other.GetComponent<Spider>();
        if (eater != null)
        {
            enabled = true;
        }
    }

    public override void Init()
    {
        base.Init();

        // EatInsect scores the insect and destroys it.
        eater.EatInsect(GetInsect(), InsectEatenType.DEVOURED);
    }
}
