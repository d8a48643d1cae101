/*
 * Keeps an insect flying back and forth across a chosen orbit object, and only while that object
 * is active. ShouldActivate gates entry on the object being active in the hierarchy. Init seeds a
 * random angle, and FindNextDestination builds each target from it. UpdateBehavior flies to the
 * current target and picks a new one on arrival. It hands control to
 * orbit_object_disabled_behavior once the object is switched off.
 */
using UnityEngine;

/// <summary>
/// This is a behavior that activates only if the specified orbit object is enabled.  Once activated,
/// it will orbit the object.
/// </summary>
public class InsectBehavior_Orbit : InsectBehavior 
{
    #region FIELDS
    public GameObject orbit_object;
    public InsectBehavior orbit_object_disabled_behavior;
    public bool activate_on_orbit_object_enabled = true;

    public float orbit_radius_min = 100.0f;
    public float orbit_radius_max = 120.0f;
    public float orbit_move_speed = 250.0f;
    public float rot_deg_per_sec = 540.0f;
    public float near_enough_dist = 10.0f;

    public float random_angle_offset = 30.0f;
    float last_chosen_angle_degrees = 0.0f;
    
    Vector2 current_destination = Vector2.zero;
    #endregion

    #region IENUMERABLE_IMPLEMENTATIONS
    public override void Init()
    {
        base.Init();

        GetInsect().TurnOffJitter();
        GetInsect().ResetRotation();
        GetInsect().CurrentGraphEdge = null;

        // Seeds the angle that FindNextDestination advances from, so each activation starts its
        // crossings at a random bearing around the object.
        last_chosen_angle_degrees = Random.Range(0.0f, 360.0f);
        current_destination = FindNextDestination();

        ResetFlight();
    }

    public override void Finish()
    {

    }

    public override void UpdateBehavior(float deltaTime)
    {
        base.UpdateBehavior(deltaTime);

        // here we move our way there within a certain distance...once we arrive we shall choose another point.
        if (FlyToPoint(deltaTime, current_destination, orbit_move_speed, rot_deg_per_sec, near_enough_dist))
        {
            current_destination = FindNextDestination();
        }

        GetInsect().UpdateBankIntoTurns(deltaTime);

        // Enabling the fallback behavior is how control leaves this behavior when the orbit object
        // goes inactive; with activate_on_orbit_object_enabled false, the insect keeps orbiting.
        if (activate_on_orbit_object_enabled && orbit_object && !orbit_object.activeInHierarchy)
        {
            orbit_object_disabled_behavior.enabled = true;
        }
    }

    Vector2 FindNextDestination()
    {
        // Stepping roughly half a turn sends the insect to the far side each time. For example,
        // from 90 degrees with an offset of 30, the next angle lands between 240 and 300.
        last_chosen_angle_degrees += 180.0f + Random.Range(-random_angle_offset, random_angle_offset);
        
        Vector2 dir = TSMath.RotateVector(Vector2.up, last_chosen_angle_degrees);
        Vector2 orbit_center_position = TSMath.Vector3_To_Vector2(orbit_object.transform.position);
        
        // The radius is drawn again for every destination, so successive crossings vary between
        // orbit_radius_min and orbit_radius_max from the object's centre.
        float orbit_radius = Random.Range(orbit_radius_min, orbit_radius_max);

        return orbit_center_position + (dir * orbit_radius);
    }

    public override bool ShouldActivate()
    {
        if (CanActivate())
        {
            // This mirrors the disable check in UpdateBehavior, so the behavior is only entered
            // when it would not immediately hand control away again.
            if (activate_on_orbit_object_enabled && orbit_object && orbit_object.activeInHierarchy)
            {
                return true;
            }
        }
        return false;
    }
    #endregion
}
