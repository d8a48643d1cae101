/*
 * Holds the camera on target_object's position, or on the stored target_position when there is no
 * target. The zoom comes from one of three per-screen-size distances. Each LateUpdate eases the
 * manager's distance and base position toward those goals. When update_immediately is set it snaps
 * instead, and the flag clears after that frame.
 */
using UnityEngine;

public class CameraBehavior_Fixed : CameraBehavior
{
    public Transform target_object;
    protected Vector3 target_position = Vector3.zero;

    public float ZoomDistance_SmallScreen = 9;
    public float ZoomDistance_MediumScreen = 11;
    public float ZoomDistance_BigScreen = 13;
    
    public bool update_immediately;
    
    public GamePlane game_plane;

    public float map_camera_zoom_alpha = 0.05f;

    public override void OnEnable()
    {
        base.OnEnable();

        // With no target_object, this reset makes the camera head toward the origin.
        target_position = Vector3.zero;
    }

    private void LateUpdate()
    {
        float zoom_distance = GetZoomDistance() * GameEngine.Singleton.MetersToWorldSpace;        float actual_zoom_alpha = TSMath.MakeFrameRateIndependent( map_camera_zoom_alpha, false );
        
        // Converts the zoom distance into the width a 16:9 view would show at that distance, then
        // back into a camera distance for that width.
        float desired_camera_width = camera_manager.GetCameraWidthForTargetDistance( zoom_distance, 16f /* width */ / 9f /* height */ );
        zoom_distance = camera_manager.GetCameraDistanceForTargetWidth( desired_camera_width );
        
        camera_manager.CurrentDistance = update_immediately ? zoom_distance : Mathf.Lerp( camera_manager.CurrentDistance, zoom_distance, actual_zoom_alpha );

        if (target_object != null)
        {
            target_position = target_object.transform.position;
        }

        Vector3 base_position;
        base_position = update_immediately ? target_position : Vector3.Lerp(camera_manager.BasePosition, target_position, actual_zoom_alpha);
        base_position.z = 0;
        
        // The eased position is flattened to z 0, then pulled back along -Z by the current
        // distance.
        camera_manager.BasePosition = base_position - (Vector3.forward * camera_manager.CurrentDistance);
        transform.rotation = Quaternion.identity;

        update_immediately = false;
    }

    private float GetZoomDistance()
    {
        switch( CameraProperties.GetScreenSizeCategory() )
        {
        case ScreenSizeCategory.SMALL:
            return ZoomDistance_SmallScreen;
            
        case ScreenSizeCategory.MEDIUM:
            return ZoomDistance_MediumScreen;
            
        case ScreenSizeCategory.BIG:
            return ZoomDistance_BigScreen;
            
        default:
            // Unknown categories fall back to the small-screen distance.
            return ZoomDistance_SmallScreen;
        }
    }
}
