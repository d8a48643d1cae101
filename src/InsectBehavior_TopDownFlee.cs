using UnityEngine;
using System.Collections.Generic;

public class InsectBehavior_TopDownFlee : InsectBehavior
{
	Spider flee_target;
	public InsectBehavior post_flee_behavior;

	public float activation_distance = 250f;

	public float flee_check_distance = 500f;
	public float flee_check_radius = 200f;
	
	public float max_speed = 325f;
	public float acceleration = 800f;
	public float rotation_deg_per_second = 360f;
	
	public float time_between_activations = 0.5f;		// in case of a really wacky collision area - don't just spin on the spot

	float last_init_time;

	public bool face_move_direction = true;				// useful for things like jumping spiders, less so for wisps
	public bool respect_wander_zones = true;
	public bool same_wander_zone_only = false;			// only allow the insect to flee to locations in its wander zone

	List<TSGraphNode> valid_flee_nodes = new List<TSGraphNode>();


	// INIT
	public override void Init()
	{
		base.Init();

		last_init_time = Time.time;
		if (respect_wander_zones)
			BuildFleeNodeDatabase();

		TSGraphNode chosen_node = TryToFindFleeDestination();
		if (chosen_node)
		{
			Pathfinder_InitData(max_speed, acceleration, rotation_deg_per_second);
			Pathfinder_FindPath(chosen_node);
		}
		else
			post_flee_behavior.enabled = true;
	}


	// where are we fleeing from, and where are we going?
	TSGraphNode TryToFindFleeDestination()
	{
		Vector2 my_loc = GetInsect().Position2;
		// flee_target is set only by ShouldActivate, so Init must follow a true ShouldActivate or
		// this dereferences null. If the spider sits exactly on the insect, Normalize leaves a
		// zero vector and the check location is the insect itself.
		Vector2 flee_dir = my_loc - flee_target.Position2;
		flee_dir.Normalize();

		// first, check: can we go directly away from the spider?
		TSGraphNode candidate_node = FindFleeDestinationInDirection(my_loc, flee_dir);
		if (candidate_node)
			return candidate_node;

		// flip the direction and try rotating it by 60 deg
		flee_dir = -flee_dir;
		Vector2 rot_dir = TSMath.RotateVector(flee_dir, 60f);

		candidate_node = FindFleeDestinationInDirection(my_loc, rot_dir);
		if (candidate_node)
			return candidate_node;

		// try rotating the flee dir by -60 deg instead
		Vector2 opp_rot_dir = TSMath.RotateVector(flee_dir, -60f);
		candidate_node = FindFleeDestinationInDirection(my_loc, opp_rot_dir);
		if (candidate_node)
			return candidate_node;

		// try anything
		candidate_node = PickRandomValidFleeNode();
		return candidate_node;
	}


	private void BuildFleeNodeDatabase()
	{
		// The list is built once per component. Later inits reuse the zone found on the first
		// flee, even if the insect has moved since.
		if (valid_flee_nodes.Count > 0)
			return;

		TSGraph nav_graph = GetInsect().m_NavigationGraph;

		TSGraphNode[] all_nodes = nav_graph.GetAllNodes();

		InsectWanderZone cur_wander_zone = GetValidWanderZoneAtLoc(GetInsect().Position2);

		foreach (TSGraphNode node in all_nodes)
		{
			// With no current wander zone, same_wander_zone_only has no effect and any node inside
			// some valid zone qualifies.
			if (same_wander_zone_only && cur_wander_zone != null)
			{
				if (GetValidWanderZoneAtLoc(node.GetPosition2D()) == cur_wander_zone)
					valid_flee_nodes.Add(node);
			}
			else
			{
				if (GetValidWanderZoneAtLoc(node.GetPosition2D()) != null)			// could be null!
					valid_flee_nodes.Add(node);
			}
		}
	}


	// look in flee_dir from my_loc, flee_check_distance away
	// and pick a random valid node within flee_check_radius of that spot
	TSGraphNode FindFleeDestinationInDirection(Vector2 my_loc, Vector2 flee_dir)
	{
		Vector2 check_location = my_loc + flee_dir * flee_check_distance;

		TSGraph nav_graph = GetInsect().m_NavigationGraph;

		List<TSGraphNode> valid_nearby_nodes = new List<TSGraphNode>();

		// An empty database means zones are ignored or none matched, so any graph node near the
		// check spot is allowed. PickRandomValidFleeNode then returns null.
		if (valid_flee_nodes.Count > 0)
		{
			foreach (TSGraphNode node in valid_flee_nodes)
			{
				float dist_squared = (node.GetPosition2D() - check_location).sqrMagnitude;
				// Squared compare: with a radius of 200, a node qualifies when its squared
				// distance is under 40000.
				if (dist_squared < flee_check_radius*flee_check_radius)
					valid_nearby_nodes.Add(node);
			}
		}
		else
		{
			valid_nearby_nodes = nav_graph.GetAllNodesInRadius(check_location, flee_check_radius);
		}

		if (valid_nearby_nodes.Count > 0)
		{
			int rand_val = Random.Range(0, valid_nearby_nodes.Count);
			TSGraphNode chosen_node = valid_nearby_nodes[rand_val];
			return chosen_node;
		}

		// else...
		return null;
	}




	TSGraphNode PickRandomValidFleeNode()
	{
		if (valid_flee_nodes.Count > 0)
		{
			int rand_val = Random.Range(0, valid_flee_nodes.Count);
			TSGraphNode chosen_node = valid_flee_nodes[rand_val];
			return chosen_node;
		}

		// else...
		return null;
	}




	// UPDATE
	public override void UpdateBehavior(float deltaTime)
	{
		base.UpdateBehavior(deltaTime);

		if (Pathfinder_FollowPath(deltaTime) == true)
		{
			post_flee_behavior.enabled = true;
			return;
		}

		Vector2 velocity = GetInsect().ActualVelocity;
		
		if (TSMath.IsNearlyZero(velocity) == false)
		{
			velocity.Normalize();
			// Insects drawn facing left get an extra 180 so
			// the sprite's front leads.
			float new_rot = Mathf.Rad2Deg * TSMath.GetSignedAngleBetween(Vector2.right, velocity);

			// rotate with the movement
			if (face_move_direction)
			{
				if (GetInsect().FacingRight)
				{
					GetInsect().SetRotation(new_rot);
				}
				else
				{
					GetInsect().SetRotation(new_rot + 180f);
				}
			}
		}
	}


	// FINISH
	public override void Finish() { }


	// SHOULD ACTIVATE
	public override bool ShouldActivate()
	{
		if (CanActivate() == false)
			return false;

		// This debounce stops re-triggering every frame when the chosen node keeps the insect near
		// the spider.
		if ((Time.time - last_init_time) < time_between_activations)
			return false;

		for (int i = 0; i < GameEngine.Singleton.CurrentLevelData.AllSpiders.Count; i++)
		{
			Spider spider = GameEngine.Singleton.CurrentLevelData.AllSpiders[i];
			float dist_sq = (spider.Position2 - GetInsect().Position2).sqrMagnitude;

			// A spider closer than 1 unit blocks activation outright, and the loop stops there
			// without checking the other spiders.
			if (dist_sq < 1f)
				return false;	// wtf
			else if (dist_sq < activation_distance * activation_distance)
			{
				flee_target = spider;
				return true;
			}
		}

		return false;
	}
}
