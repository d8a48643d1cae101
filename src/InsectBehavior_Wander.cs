/*
 * Moves an insect around a list of random wander locations taken from its navigation graph,
 * pausing at each. Init gathers the locations and sets pathfinder speeds; every update runs
 * TraverseDestinationList, a small state machine that chooses the next index by follow_path_type,
 * asks the pathfinder for a path, follows it and waits a random stop time on arrival. In
 * FIND_ONE_DESTINATION mode the insect hands over to post_wander_behavior once traversal reports
 * completion, which only happens for ONE_WAY after the last location. Optional timers and flags
 * let it start damaging spiders and turn or bank with its velocity.
 */
using UnityEngine;
using System.Collections.Generic;

public class InsectBehavior_Wander : InsectBehavior
{
	public float max_speed = 60f;
	public float acceleration = 100f;
	public float rotation_deg_per_second = 540;

	public bool face_flight_direction;
	public bool rotate_with_flight_direction;
	public bool bank_into_flight_direction;
	public bool should_jitter = true;


	public enum WanderBehaviorType
	{
		INFINITE		= 0,
		FIND_ONE_DESTINATION
	};
	public WanderBehaviorType wander_type;

	public InsectBehavior post_wander_behavior;

	public float max_wander_distance = 250f;

	public bool enable_damage_after_timer;
	public float damage_spider_after_x_seconds;
	float enable_damage_timer;

	public float stop_time_min = 2f;
	public float stop_time_max = 3f;
	
	public int num_random_wander_locs = 5;
	List<Vector2> wander_locs = new List<Vector2>();



	// traversing through destinations
	private enum FollowPathState
	{
		INIT,
		AT_NODE,
		MOVING_TO_NODE,
		FIND_PATH_TO_NEXT_NODE
	};

	public FollowPathType follow_path_type;
	
	FollowPathState follow_path_state = FollowPathState.INIT;
	
	int cur_traversal_node_index = -1;
	bool bTraversingBackwards = false;
	
	float stop_timer = 0f;


	// INIT
	public override void Init()
	{
		base.Init();
		follow_path_state = FollowPathState.INIT;

		if (should_jitter)
			GetInsect().TurnOnJitter();
		else
			GetInsect().TurnOffJitter();

		if (enable_damage_after_timer)
			enable_damage_timer = damage_spider_after_x_seconds;

		GetInsect().ResetRotation();
		GetInsect().CurrentGraphEdge = null;

		FindRandomWanderLocations();

		Pathfinder_InitData(max_speed, acceleration, rotation_deg_per_second);
	}

	public override void Finish()
	{
		// Turns spider damage off when leaving, undoing the timer's grant.
		CanDamageSpider = false;
	}


	// UPDATE
	public override void UpdateBehavior(float deltaTime)
	{
		base.UpdateBehavior(deltaTime);

		// damage after a few seconds
		if (enable_damage_after_timer && enable_damage_timer > 0f)
		{
			enable_damage_timer -= deltaTime;
			// Counting stops once the timer passes zero, so CanDamageSpider is set at most once
			// per Init.
			if (enable_damage_timer <= 0f)
			{
				CanDamageSpider = true;
			}
		}


		// domain - what are we doing?
		// default: keep traversing - unless we're at the end of our path, and end looping
		bool destination_done = TraverseDestinationList(deltaTime, wander_locs, follow_path_type, ref cur_traversal_node_index);

		switch (wander_type)
		{
			case WanderBehaviorType.INFINITE:
				break;
			case WanderBehaviorType.FIND_ONE_DESTINATION:
				if (destination_done)
				{
					post_wander_behavior.enabled = true;
					return;
				}
				break;
		}




		// rotation - orient to face location
		// face the thing you're going towards
		if (face_flight_direction)
		{
			Vector2 me = new Vector2(GetInsect().transform.position.x, GetInsect().transform.position.y);
			// Aims at the point 100 times the velocity ahead of the insect.
			Vector2 face_loc = me + GetInsect().ActualVelocity * 100f;

			GetInsect().OrientToFaceLocation(face_loc, 0f);
		}

		if (rotate_with_flight_direction)
		{
			Vector2 velocity = GetInsect().ActualVelocity.normalized;
			// Degrees from +x to the movement direction; sprites not facing right get an extra
			// 180.
			float new_rot = Mathf.Rad2Deg * TSMath.GetSignedAngleBetween(Vector2.right, velocity);

			// rotate with the movement
			if (GetInsect().FacingRight)
			{
				GetInsect().SetRotation(new_rot);
			}
			else
			{
				GetInsect().SetRotation(new_rot + 180f);
			}
		}



		// bank into turns
		if (bank_into_flight_direction)
		{
			GetInsect().UpdateBankIntoTurns(deltaTime);
		}
	}


	private void FindRandomWanderLocations()
	{
		// if num_random_wander_locs < 0, that means it's not in use
		if (num_random_wander_locs <= 0)
			return;


		TSGraph graph = GetInsect().m_NavigationGraph;


		// 1) get all the locations we can choose
		List<TSGraphNode> graph_nodes;
		
		// Wander zones, when present, restrict candidates; otherwise any graph node within
		// max_wander_distance counts.
		if (GetInsect().ValidWanderZones != null && GetInsect().ValidWanderZones.Count > 0)
		{
			graph_nodes = graph.GetAllNodesInWanderZones(GetInsect().Position2, GetInsect().ValidWanderZones, max_wander_distance);
		}
		else
		{
			graph_nodes = graph.GetAllNodesInRadius(GetInsect().Position2, max_wander_distance);
		}

		print("  FindRandomWanderLocations on " + graph + " -- " + graph_nodes.Count + " nodes");
		if (graph_nodes.Count == 0)
		{
			Debug.LogWarning ("  FindRandomWanderLocations either doesn't have a navigation graph or has a really small search radius and can't find any wander points.", gameObject);
		}

		// Consumes num_random_wander_locs down to zero, so a later Init adds no locations and the
		// list built first is kept.
		while (num_random_wander_locs > 0)
		{
			// With no nodes the insect's own position is added each time, e.g. five copies for the
			// default count.
			if (graph_nodes.Count == 0)
			{
				// we couldn't find any nearby locs, so just bail
				wander_locs.Add(GetInsect().Position2);
			}
			else
			{
				int rand_val = UnityEngine.Random.Range(0, graph_nodes.Count);
				wander_locs.Add(graph_nodes[rand_val].PositionAlongPlane);
			}

			num_random_wander_locs--;
		}
	}



	private bool TraverseDestinationList(float deltaTime, List<Vector2> traverse_locs, FollowPathType traversal_type, ref int current_index)
	{
		switch (follow_path_state)
		{
			case FollowPathState.INIT:
			{
				switch (traversal_type)
				{
					case FollowPathType.LOOP:
						current_index = 0;
						break;
					case FollowPathType.PING_PONG:
						current_index = 0;
						break;
					case FollowPathType.RANDOM:
						// RANDOM starts at any location; the other types start at index 0.
						current_index = UnityEngine.Random.Range(0, traverse_locs.Count);
						break;
					case FollowPathType.ONE_WAY:
						current_index = 0;
						break;
				}
				
				// INIT returns false, so the first path request happens on the next update.
				follow_path_state = FollowPathState.FIND_PATH_TO_NEXT_NODE;
			}
			break;
			
			case FollowPathState.AT_NODE:
				if (stop_timer > 0f)
				{
					// While waiting, the pathfinder is reset every frame and traversal reports not
					// done.
					Pathfinder_Reset();
					
					stop_timer -= deltaTime;
					return false;
				}
				switch (traversal_type)
				{
					case FollowPathType.LOOP:
						// Wraps around: with 3 locations the order is 0, 1, 2, 0.
						current_index = (current_index + 1) % traverse_locs.Count;
						break;
					case FollowPathType.PING_PONG:
						// if we hit the end of the list, go back
						if (bTraversingBackwards == false)
						{
							int candidate = current_index + 1;
							
							if (candidate >= traverse_locs.Count)	// next node is end of list
							{
								bTraversingBackwards = true;
								// Reversal steps back one instead of repeating the end: with 3
								// locations, 0, 1, 2, 1, 0, 1 and so on; a single location stays
								// at 0.
								candidate = Mathf.Max(current_index - 1, 0);
							}
							current_index = candidate;
						}
						else
						{
							int candidate = current_index - 1;
							
							if (candidate < 0)	// next node is before the start of the list
							{
								bTraversingBackwards = false;
								candidate = Mathf.Min(current_index + 1, traverse_locs.Count - 1);
							}
							current_index = candidate;
						}
						
						break;
					case FollowPathType.RANDOM:
						int random_candidate = current_index;
						// Rerolls until the index changes; with one location the loop doesn't run
						// and the index stays.
						while (traverse_locs.Count > 1 && random_candidate == current_index)
						{
							random_candidate = UnityEngine.Random.Range(0, traverse_locs.Count);
						}
						current_index = random_candidate;
						break;
					case FollowPathType.ONE_WAY:
						// if we hit the end of the list, don't go any further
						int one_way_node_candidate = current_index + 1;
						
						if (one_way_node_candidate >= traverse_locs.Count)	// past the end of the list
						{
							// The only place this method returns true, which FIND_ONE_DESTINATION
							// waits for.
							return true;
						}
						else
						{
							current_index = one_way_node_candidate;
						}
						break;
				}
				
				follow_path_state = FollowPathState.FIND_PATH_TO_NEXT_NODE;
				// Recursing moves straight into FIND_PATH_TO_NEXT_NODE, so the new path is
				// requested this same frame.
				return TraverseDestinationList(deltaTime, traverse_locs, traversal_type, ref current_index);
			case FollowPathState.FIND_PATH_TO_NEXT_NODE:
				Pathfinder_FindPath(traverse_locs[current_index]);
				follow_path_state = FollowPathState.MOVING_TO_NODE;
				break;
			case FollowPathState.MOVING_TO_NODE:
				if (Pathfinder_FollowPath(deltaTime))
				{
					// Arrival starts a pause drawn between stop_time_min and stop_time_max.
					stop_timer = Random.Range(stop_time_min, stop_time_max);
					
					follow_path_state = FollowPathState.AT_NODE;
				}
				break;
		}
		
		return false;
	}




	// editor gizmos
	void OnDrawGizmosSelected()
	{
		if ((Camera.current.cullingMask & (1 << this.gameObject.layer)) == 0)
			return; // dont draw gizmos for hidden camera objects

		// Wander locations exist only after Init, so only play mode draws them.
		if (Application.isPlaying == false)
			DrawInEditorGizmos();
		else
			DrawInGameGizmos();
	}

	void DrawInEditorGizmos()
	{
	}
		
	void DrawInGameGizmos()
	{
		// draw wander locations
		for (int i = 0; i < wander_locs.Count; i++)
		{
			Vector2 wander_loc = wander_locs[i];

			Gizmos.color = Color.green;
			// The current target location is drawn cyan, others green.
			if (cur_traversal_node_index == i)
				Gizmos.color = Color.cyan;

			Gizmos.DrawWireSphere(wander_loc, 8f);
		}
	}
}
