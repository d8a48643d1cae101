/*
 * Spawns pooled copies of to_emit on each OnS2Message call, and periodically when periodic_emit is
 * set, using an interval picked once in Start between emit_time_low and emit_time_high. Each copy
 * is placed at the spawn location, takes this object's rotation and is parented to it. A copy with
 * a Droplet component is scaled to cancel the parent's world scale and gets its gravity and
 * collision-ignore settings. While periodic, an optional visual grows along preEmitScaleAnimation
 * as the next emission nears.
 */
using UnityEngine;

public class S2Emitter : IS2MessageReceiver
{
	public GameObject to_emit;
	public AnimationCurve preEmitScaleAnimation = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f); 
	public GameObject pre_emit_scale_visual_prefab;
	GameObject preEmitScaleVisualPrefab_Instance;
	
	public float emit_time_low = 3.0f;
	public float emit_time_high = 5.0f;

	public bool periodic_emit;
	public Transform optionalSpawnLocation;
	
	float countup;
	float emit_time;
	
	public float max_lifetime = 10.0f;

	public bool validate_spawn_location = true;
	public float validate_spawn_radius = 16.0f;
	public bool validate_spawn_location_always;

	Vector3 spawnLocation;

	public float dropScale = 10.0f;
	public float dropIgnoreLevelCollisionTime = 1.0f;
	public float dropGravityScale = 0.25f;
	// Use this for initialization
	void Start ()
	{
		if (to_emit == null)
		{
			Debug.Log ("Object " + this.gameObject + " has S2Emitter script but no to_emit object is assigned!");
		}
		
		if ( periodic_emit )
		{
			emit_time =Random.Range( emit_time_low, emit_time_high);
		}

		if(optionalSpawnLocation)
		{
			spawnLocation = optionalSpawnLocation.position;
		}
		else
		{
			spawnLocation = gameObject.transform.position;
		}
	}
	
	void EmitObject()
	{
		// Casts a circle upward against the LevelGeometry layer, starting twice the radius below
		// this object, and moves the spawn location to where it first touches. Radius 16, for
		// example, starts 32 units below and reaches 250 units.
		if(validate_spawn_location || validate_spawn_location_always)
		{
			Vector2 start_pos = gameObject.transform.position;
			start_pos += Vector2.up * (-validate_spawn_radius * 2.0f);
             
			int layerMask = 1 << LayerMask.NameToLayer("LevelGeometry");
            RaycastHit2D hit = Physics2D.CircleCast(start_pos, validate_spawn_radius, Vector2.up, 250.0f, layerMask);


			if(hit.collider != null)
            {
                spawnLocation = hit.centroid;
            }
        }

		// Clearing the flag limits the check to the first emission unless
		// validate_spawn_location_always is set.
		validate_spawn_location = false; // only need to check once
		
		// max_lifetime is passed to the pool together with the request.
		GameObject spiderleg_geom = ObjectPoolManager.Singleton.GetPoolInstance( to_emit, max_lifetime );
		
		if ( spiderleg_geom != null )
		{
			spiderleg_geom.transform.position = spawnLocation;
			spiderleg_geom.transform.rotation = gameObject.transform.rotation;
			
			spiderleg_geom.transform.parent = gameObject.transform;

			Droplet droplet = spiderleg_geom.GetComponent<Droplet>();
			if(droplet)
			{
				Vector3 invParentScale = this.transform.lossyScale;
				// Inverting lossyScale per axis makes dropScale the drop's world size. A parent
				// world scale of 2 gives local 0.5 × 10 = 5, which appears as 10 in the world.
				invParentScale.x = 1.0f / invParentScale.x;
				invParentScale.y = 1.0f / invParentScale.y;
				invParentScale.z = 1.0f / invParentScale.z;

				droplet.transform.localScale = invParentScale * dropScale;
				droplet.ignoreLevelGeometryTime = dropIgnoreLevelCollisionTime;
				droplet.GetComponent<Rigidbody2D>().gravityScale = dropGravityScale;
			}
		} // != null
		else
		{
			if(Application.isEditor)
				Debug.LogWarning( "Could not create instance of emission, increase pool size for prefab " + to_emit + " in GameEngine");
		} // projectile instance = null
	} // EmitObject

	// Update is called once per frame
	void Update ()
	{
		if ( periodic_emit  )
		{
			countup += Time.deltaTime;
			if( pre_emit_scale_visual_prefab )
			{
				// countup/emit_time runs from 0 toward 1 over each interval. The visual is created
				// once with Instantiate, not taken from the pool.
				float scaleLerp = countup/ emit_time;
				if(preEmitScaleVisualPrefab_Instance == null)
				{
					preEmitScaleVisualPrefab_Instance = (GameObject)Instantiate(pre_emit_scale_visual_prefab);
				}
				preEmitScaleVisualPrefab_Instance.transform.position = gameObject.transform.position;

				preEmitScaleVisualPrefab_Instance.transform.localScale = Vector3.one * preEmitScaleAnimation.Evaluate(scaleLerp);
			}
			
			if ( countup > emit_time)
			{
				
				// Subtracts whole intervals so a long frame carries the remainder over; interval 3
				// and countup 7 leaves 1, yet only one object is emitted.
				while ( countup >= emit_time)
				{
					countup -= emit_time;
				}	// countup > emit_time
				EmitObject();
			} // emit_now
		} // periodic emit
	
	} // Update()
	
	public override void OnS2Message()
	{
		EmitObject();
	}
}
