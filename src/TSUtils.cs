using UnityEngine;

public static class TSUtils
{
	/// This will snap to geometry, mostly Used for AI teleports.
    public static TSGraphEdge SnapToGeo(out Vector2 snapped_position, Vector2 position, float radius)
    {	
		// The search rings grow 1, 3, 5 and so on, up to 39 units across 20 tries.
		float overlap_circle_radius = 1.0f;

		float try_max = 20f; // Try to look 20 times in constantly increasing rings
		for(int i =0; i < try_max; i++)
		{
			// Try to find close geo 
			int layerMask = 1 << (LayerMask.NameToLayer("LevelGeometry"));
			Collider2D col = Physics2D.OverlapCircle(position, overlap_circle_radius, layerMask);
			
			float ring_growth_distance = 2.0f;
			
			if(col)
			{
				// Casting with as gives null for any collider that is not an EdgeCollider2D, so
				// those are skipped and the next ring is tried.
				EdgeCollider2D edge_coll = (col as EdgeCollider2D);
				TSGraphEdge tsge = edge_coll != null ? edge_coll.gameObject.GetComponent<TSGraphEdge>() : null;
				
				if(tsge != null)
				{
					Vector2 gameplane_A = tsge.GetStartNode().PositionAlongPlane;
					Vector2 gameplane_B = tsge.GetEndNode().PositionAlongPlane;
					
					LineSegment mLS = new LineSegment(gameplane_A, gameplane_B);
					// Offsets the snapped point along the edge normal by radius, so the body sits
					// on the surface rather than inside it.
					Vector2 radial_adjust = new Vector2(tsge.Normal.x * radius, tsge.Normal.y * radius);

					snapped_position = mLS.GetClosestPoint(position) + radial_adjust;
					
					return tsge;
				}
			}

			// Step the ring size for the overlap
			overlap_circle_radius += ring_growth_distance;
		}

		snapped_position = position;
		return null;
    }

	// Debug method to draw the jump arc gizmo in the editor
	public static void DrawGizmo_JumpArc(Vector2 start, Vector2 target, Vector2 velocity, Vector2 gravity, float iterationTime = 0.033f, int iterations = 75, float stopRadius = 16f, bool bDrawDashed = true)
	{
		float sqrStop = stopRadius * stopRadius;

		Vector2 cur_pos = start;
		// This reads Physics2D.gravity; the gravity parameter is not used.
		Vector2 velo_diff = Physics2D.gravity * iterationTime;
		int gizmo_counter = 0;
		for(int i = 0; i < iterations; i++)
		{
			velocity += velo_diff;

			// Each step integrates position from the previous point, which is carried forward in
			// start.
			cur_pos = start + (velocity * iterationTime);

			if(bDrawDashed)
			{
				// Draws every other step, so the arc appears dashed.
				if(gizmo_counter == 0)
				{
					Gizmos.DrawLine(start, cur_pos);
				}
				
				gizmo_counter = (gizmo_counter + 1) % 2;
			}
			else
			{
				Gizmos.DrawLine(start, cur_pos);
			}
			
			start = cur_pos;
			
			float test = (cur_pos - target).sqrMagnitude;
			
			// The arc stops once it comes within stopRadius of the target, or after the step count
			// runs out.
			if(test < sqrStop)
			{
				return;
			}
		}
	}
}
