using UnityEngine;

/// <summary>
/// Level area, given by the Collider2D components on its object, that freezes the insects which
/// start inside it. They stay frozen while this component is enabled; disabling it releases them.
/// </summary>
public class InsectStasisVolume : MonoBehaviour
{
    // Where the insects it releases fly to (InsectBehavior_FlyToPointPostStasis), when set.
    public Transform post_stasis_destination;

    /// <summary>
    /// Releases its insects, by name from a trigger (CallMethodOnEnable): each insect it holds is
    /// given the destination, then the volume is disabled.
    /// </summary>
    public void ReleaseInsects()
    {
        if (post_stasis_destination != null)
        {
            Collider2D[] colliders = GetComponents<Collider2D>();
            foreach (Insect insect in FindObjectsOfType<Insect>())
            {
                foreach (Collider2D c in colliders)
                {
                    if (insect.IsInStasis() && c.OverlapPoint(insect.Position2))
                    {
                        insect.SetPostStasisDestination(post_stasis_destination);
                        break;
                    }
                }
            }
        }

        enabled = false;
    }
}
