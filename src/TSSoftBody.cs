using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Verlet steps shared by the web's soft body and the soft-body threads. Forces go through the
/// acceleration, so they are large: one step moves a point by force * dt².
/// </summary>
public static class TSSoftBody
{
	public static void AddForce( ITSSoftBodyPointMass point, Vector3 force )
	{
		if( point.FixedPosition )
			return;
		point.Acceleration += force * point.InvMass;
	}

	/// <summary>
	/// Moves both ends of each link toward its resting distance, shared by inverse mass; fixed
	/// points do not move.
	/// </summary>
	public static void UpdateVerletConstraints( ITSSoftBodyPointMass point, float deltaTime, List<ITSSoftBodyLink> links )
	{
		foreach( ITSSoftBodyLink link in links )
		{
			ITSSoftBodyPointMass a = link.PointMassA;
			ITSSoftBodyPointMass b = link.PointMassB;
			float invMassA = a.FixedPosition ? 0f : a.InvMass;
			float invMassB = b.FixedPosition ? 0f : b.InvMass;
			Vector3 delta = a.Position - b.Position;
			float distance = delta.magnitude;
			if( distance < TSMath.SMALL_FLOAT || invMassA + invMassB <= 0f )
				continue;

			Vector3 correction = delta * (link.Stiffness * (link.RestingDistance - distance) / (distance * (invMassA + invMassB)));
			a.Position += correction * invMassA;
			b.Position -= correction * invMassB;
		}
	}

	/// <summary>
	/// One Verlet step: the damped velocity since the last step plus gravity and the gathered
	/// acceleration. With collisions on, a point stops where its move hits the plane (StopAtPlane).
	/// </summary>
	public static void UpdateVerletPosition( ITSSoftBodyPointMass point, float deltaTime, Vector2 gravity, GamePlane plane, bool checkCollisions )
	{
		if( point.FixedPosition )
		{
			point.LastPosition = point.Position;
			point.Acceleration = Vector3.zero;
			return;
		}

		Vector3 position = point.Position;
		Vector3 velocity = (position - point.LastPosition) * point.Damping;
		Vector3 next = position + velocity + (point.Acceleration + (Vector3)gravity) * deltaTime * deltaTime;
		point.LastPosition = position;
		point.Acceleration = Vector3.zero;

		if( checkCollisions && plane != null )
			next = StopAtPlane( plane, position, next );
		point.Position = next;
	}

	/// <summary>
	/// Where a point moving from start to end stops: just off the first surface of the plane that it runs into from
	/// the surface's open side (its normal's), else at end. A point leaving a surface it lies on is not stopped by it.
	/// </summary>
	public static Vector3 StopAtPlane( GamePlane plane, Vector3 start, Vector3 end )
	{
		TSPlaneEdgeHitInfo hitInfo;
		if( plane.LineCheck( out hitInfo, start, end ) == 0 || Vector3.Dot( hitInfo.edge.Normal, end - start ) >= 0f )
			return end;
		return new Vector3( hitInfo.point.x + hitInfo.edge.Normal.x, hitInfo.point.y + hitInfo.edge.Normal.y, end.z );
	}
}
