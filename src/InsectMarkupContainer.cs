using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's insect markup, on the object tagged InsectMarkupContainer: stasis volumes, landing
/// points, wander zones and inchworm exit points, and the searches over them.
/// </summary>
public class InsectMarkupContainer : MonoBehaviour
{
    // Empty until the level fills them, as Unity leaves unset inspector arrays.
    public InsectStasisVolume[] stasis_volumes = new InsectStasisVolume[0];
    public InsectLandingPoint[] landing_points = new InsectLandingPoint[0];
    public InsectWanderZone[] wander_zones = new InsectWanderZone[0];
    public InchwormExitPoint[] inchworm_exit_points = new InchwormExitPoint[0];

    public InsectLandingPoint FindClosestLandingPoint(Vector2 pos, float min_dist, float max_dist, bool only_unoccupied, List<InsectWanderZone> wander_range_check, LandingPointFilter checker_type)
    {
        InsectLandingPoint closest = null;
        float closest_dist_sq = max_dist * max_dist;

        foreach (InsectLandingPoint point in landing_points)
        {
            float dist_sq = ((Vector2)point.transform.position - pos).sqrMagnitude;
            if (dist_sq >= min_dist * min_dist && dist_sq <= closest_dist_sq && IsValidLandingPoint(point, only_unoccupied, wander_range_check, checker_type))
            {
                closest = point;
                closest_dist_sq = dist_sq;
            }
        }

        return closest;
    }

    /// <summary>
    /// Picks a random free point on the plane, preferring those at least minPreferredDistance
    /// away when useDistanceRange is set. Points without a graph edge are skipped. Returns null
    /// when none fits.
    /// </summary>
    public InsectLandingPoint FindLandingPoint(Vector2 pos, GamePlane plane, float minPreferredDistance, bool useDistanceRange, List<InsectWanderZone> wander_range_check, LandingPointFilter checker_type)
    {
        List<InsectLandingPoint> candidates = new List<InsectLandingPoint>();
        List<InsectLandingPoint> preferred = new List<InsectLandingPoint>();

        foreach (InsectLandingPoint point in landing_points)
        {
            if (point.graph_edge == null || point.graph_edge.Graph.AssociatedPlane != plane || !IsValidLandingPoint(point, true, wander_range_check, checker_type))
            {
                continue;
            }

            candidates.Add(point);
            if (!useDistanceRange || ((Vector2)point.transform.position - pos).sqrMagnitude >= minPreferredDistance * minPreferredDistance)
            {
                preferred.Add(point);
            }
        }

        if (preferred.Count > 0)
        {
            candidates = preferred;
        }

        return candidates.Count > 0 ? candidates[Random.Range(0, candidates.Count)] : null;
    }

    // An empty zone list puts no limit on where the point may be.
    bool IsValidLandingPoint(InsectLandingPoint point, bool only_unoccupied, List<InsectWanderZone> zones, LandingPointFilter filter)
    {
        if (only_unoccupied && point.Occupant != null)
        {
            return false;
        }

        if (filter != LandingPointFilter.ANY && point.point_type != filter)
        {
            return false;
        }

        if (zones == null || zones.Count == 0)
        {
            return true;
        }

        foreach (InsectWanderZone zone in zones)
        {
            if (zone.Contains(point.transform.position))
            {
                return true;
            }
        }

        return false;
    }

    public IEnumerable<InsectWanderZone> GetWanderZonesWithTag(ZoneTag tag)
    {
        foreach (InsectWanderZone zone in wander_zones)
        {
            if (zone.zone_tag == tag)
            {
                yield return zone;
            }
        }
    }

    public List<InsectWanderZone> FindAllWanderZones(Vector2 pos)
    {
        List<InsectWanderZone> zones = new List<InsectWanderZone>();
        foreach (InsectWanderZone zone in wander_zones)
        {
            if (zone.Contains(pos))
            {
                zones.Add(zone);
            }
        }

        return zones;
    }
}
