using UnityEngine;

/// <summary>
/// A point mass of a Verlet soft body, stepped by TSSoftBody.
/// </summary>
public interface ITSSoftBodyPointMass
{
	Vector3 Position { get; set; }
	Vector3 LastPosition { get; set; }
	float Mass { get; set; }
	float InvMass { get; }
	Vector3 Acceleration { get; set; }
	bool FixedPosition { get; set; }
	float Damping { get; set; }
}
