/*
 * Moves the camera to follow target_object each LateUpdate, using the cinematic override
 * properties when set and the manager's current properties otherwise. It first picks a zoom
 * distance and eases toward it. That distance is shortened for an active letterbox, or scaled for
 * the device and capped. It then places the base position using one of three orders of offset,
 * easing, window clamp and game-plane clamp, chosen by use_offset_interpolation and
 * bClampToPlaneLast. update_immediately skips easing for one frame.
 */
using UnityEngine;

[AddComponentMenu("Camera/Camera Behavior - Follow Target")]
public class CameraBehavior_FollowTarget : CameraBehavior
{
    public GameObject2D target_object;
    
    [HideInInspector]
    public bool update_immediately;
    
    [Header("Advanced")]
    public CameraProperties CinematicOverrideProps;
    
    public bool use_offset_interpolation = false;
    public bool bClampToPlaneLast;
    public bool bClampToCameraWindow;
    
    protected Vector3 target_offset = Vector3.zero;
    protected Vector3 current_offset = Vector3.zero;

    public bool bAdjustDistanceForDevice = true;
    private float distance_from_max = 120;

    public float camera_window_size = 50;

    Vector2 letterbox_offset = Vector2.zero;

    private void LateUpdate()
    {
        CameraProperties cp = (CinematicOverrideProps != null) ? CinematicOverrideProps : camera_manager.GetCurrentCameraProperties();

        // Determine the new distance
        float distance = cp.FollowDistance;

        letterbox_offset = Vector2.zero;
        // With the letterbox showing, both clamp bounds are pushed outward vertically by the bar
        // height.
        if( HUDManager.Singleton.IsLetterboxActive() )
        {
            distance = camera_manager.AdjustDistanceForLetterbox( distance );
            letterbox_offset = new Vector2( 0.0f, HUDManager.Singleton.m_Letterbox.bar_height );
        }
        else
        {
            if (bAdjustDistanceForDevice)
            {
                // Device scaling never goes below the authored distance and is capped at
                // MaxCameraDistance minus 120, unless that cap is below the authored value.
                // Example: follow 300, device 500, max 500 gives a cap of max(380,300)=380, so
                // 380.
                float originalDistance = cp.FollowDistance;
                distance = camera_manager.AdjustDistanceForDevice(cp.FollowDistance);
                float maxDistance = Mathf.Max(cp.MaxCameraDistance - distance_from_max, originalDistance);
                distance = Mathf.Clamp(distance, originalDistance, maxDistance);
            }
            distance = Mathf.Min(distance, cp.MaxCameraDistance);
        }
        
        float dist_interp = camera_manager.GetCurrentZoomInterpAlpha(cp, UpdateInTk2DTime);
        camera_manager.CurrentDistance = update_immediately ? distance : Mathf.Lerp(camera_manager.CurrentDistance, distance, dist_interp);

        Vector3 new_pos;
        
        // Only the offset is eased before being added to the live target position, so the camera
        // never trails the target itself.
        if( use_offset_interpolation )
        {
            // Calculate an approximation of where the camera lands after lerping.
            Vector3 target_pos = target_object.transform.position;
            Vector3 base_position = cp.m_PositionOffset + target_offset;            
            float follow_interp = camera_manager.GetCurrentFollowInterpAlpha(cp, UpdateInTk2DTime);
            current_offset = update_immediately ? base_position : Vector3.Lerp( current_offset, base_position, follow_interp );
            Vector3 candidate_pos = target_pos + current_offset;
            candidate_pos = camera_manager.ClampTargetForGamePlane(candidate_pos, target_object.CurrentGamePlane, cp.ScreenAdjustedClampMin - letterbox_offset, cp.ScreenAdjustedClampMax + letterbox_offset, false);
            camera_manager.BasePosition = candidate_pos;
        }
        else if( bClampToPlaneLast )
        {
            // This order eases first, then limits the XY distance from the target to
            // camera_window_size, and clamps to the game plane last so the plane bounds hold.
            new_pos = target_object.transform.position + cp.m_PositionOffset + target_offset;
            float follow_interp = camera_manager.GetCurrentFollowInterpAlpha(cp, UpdateInTk2DTime);
            new_pos = update_immediately ? new_pos : Vector3.Lerp( camera_manager.BasePosition, new_pos, follow_interp );
            
            if( bClampToCameraWindow )
            {
                // Dropping z means a 60-unit XY lead with a 50 window is pulled back to 50 along
                // the same direction, at the target's z.
                Vector3 dir3 = new_pos - target_object.transform.position;
                dir3 = new Vector3(dir3.x, dir3.y, 0);
                if( dir3.magnitude > camera_window_size )
                {
                    dir3.Normalize();
                    new_pos = target_object.transform.position + dir3 * camera_window_size;
                }
            }
            
            camera_manager.BasePosition = camera_manager.ClampTargetForGamePlane(new_pos, target_object.CurrentGamePlane, cp.ScreenAdjustedClampMin - letterbox_offset, cp.ScreenAdjustedClampMax + letterbox_offset, false);
        }
        else
        {
            // The default order clamps the goal to the plane before easing and applies the window
            // limit after.
            new_pos = target_object.transform.position + cp.m_PositionOffset + target_offset;
            new_pos = camera_manager.ClampTargetForGamePlane(new_pos, target_object.CurrentGamePlane, cp.ScreenAdjustedClampMin - letterbox_offset, cp.ScreenAdjustedClampMax + letterbox_offset, false);
            float follow_interp = camera_manager.GetCurrentFollowInterpAlpha(cp, UpdateInTk2DTime);
            new_pos = update_immediately ? new_pos : Vector3.Lerp( camera_manager.BasePosition, new_pos, follow_interp );
            if( bClampToCameraWindow )
            {
                // Lifting the target to the eased z makes the window measure XY distance only.
                Vector3 just_target = new Vector3(target_object.transform.position.x, target_object.transform.position.y, new_pos.z);
                Vector3 dir3 = new_pos - just_target;
                if( dir3.magnitude > camera_window_size )
                {
                    dir3.Normalize();
                    new_pos = just_target + dir3 * camera_window_size;
                }
            }
            
            camera_manager.BasePosition = new_pos;
        }

        // Clearing the flag here makes an immediate update last exactly one frame.
        update_immediately = false;
    }
    
    public override bool IsFinished()
    {
        return bIsTimerSet && HasTimerExpired();
    }
}
