using UnityEngine;

/// <summary>
/// A spot on a graph edge where one insect at a time can land and perch.
/// </summary>
public class InsectLandingPoint : MonoBehaviour
{
    public TSGraphEdge graph_edge;
    public LandingPointFilter point_type = LandingPointFilter.ANY;

    public Insect Occupant { get; set; }
}
