using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A trigger volume (3D collider) on a room's exit. A spider entering it sends the spiders to
/// m_DestinationTrigger and makes that trigger's plane current. m_TransitionDirection is the side of
/// the room the exit leads out of.
/// </summary>
public class TeleportSpiderTrigger : MonoBehaviour
{
    public GamePlane m_AssociatedPlane;
    public TeleportSpiderTrigger m_DestinationTrigger;
    public TransitionDirection m_TransitionDirection = TransitionDirection.NONE;

    // Spiders arrive inside the destination volume; entries this soon after are ignored so they are
    // not sent straight back.
    private const float kArrivalGraceTime = 0.5f;
    private float m_ArrivalTime = float.NegativeInfinity;

    void OnTriggerEnter(Collider other)
    {
        if (other.transform.parent != null && other.transform.parent.tag == "Spider")
        {
            Spider spider = other.transform.parent.GetComponent<Spider>();
            if (spider.IsTeleporting || spider.IsDead() || Time.time < m_ArrivalTime + kArrivalGraceTime)
                return;

            TriggerTeleport(false);
        }
    }

    /// <summary>
    /// Moves every spider of the level to the destination, or to this trigger when it has none.
    /// With bFall they fall from there; otherwise each is put on the ground of the new plane the
    /// way it is at level start.
    /// </summary>
    public void TriggerTeleport(bool bFall)
    {
        TeleportSpiderTrigger destination = m_DestinationTrigger != null ? m_DestinationTrigger : this;
        GamePlane plane = destination.m_AssociatedPlane;
        GamePlaneManager plane_manager = GameEngine.Singleton.GetComponent<GamePlaneManager>();
        List<Spider> spiders = GameEngine.Singleton.CurrentLevelData.AllSpiders;

        destination.m_ArrivalTime = Time.time;
        plane_manager.PrepareForTransition(plane, true);
        foreach (Spider spider in spiders)
        {
            spider.NotifyEnteredTeleporter();
            spider.SetCurrentGamePlane(plane, destination.transform);
        }
        // The new plane's geometry is active from here on, so the spiders can find its ground.
        plane_manager.SetCurrentGamePlane(plane, true);
        foreach (Spider spider in spiders)
        {
            spider.NotifyExitedTeleporter();
            if (bFall)
                spider.InitFall(false, Vector2.zero);
            else
                spider.PositionOnCurrentGamePlane(spider.find_ground_dir, spider.InitialFacing);
        }
    }
}
