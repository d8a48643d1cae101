using UnityEngine;

/// <summary>
/// When enabled, plays the spider's cinematic animation moving it to destination, then switches
/// itself off so a later shot can enable it again.
/// </summary>
public class CinematicSpiderMovement : MonoBehaviour
{
    public Transform destination;

    private void OnEnable()
    {
        Spider spider = GameObject.FindWithTag("Spider").GetComponent<Spider>();
        spider.PlayCinematicShockAnim(destination);
        enabled = false;
    }
}
