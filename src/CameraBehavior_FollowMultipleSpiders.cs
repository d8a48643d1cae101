/*
 * Frames every spider in the level at once. Each LateUpdate averages the spiders' positions and
 * takes the merged properties' follow distance, adjusted for the device. With exactly two spiders
 * it widens that distance so both fit. Distance and position are eased toward these goals unless
 * update_immediately is set, and the position is clamped to the first spider's game plane. The
 * merged properties are reset at the end of each LateUpdate. WantsSplitScreen reads the current
 * properties to choose between this shared view and a split screen.
 */
using UnityEngine;

[AddComponentMenu("Camera/Camera Behavior - Follow Multiple Spiders")]
public class CameraBehavior_FollowMultipleSpiders : CameraBehavior_FollowTarget
{
    public float coop_camera_padding = 100;
    public float coop_zoom_interp_alpha = 0.1f;

    public override GamePlane AssociatedGamePlane
    {
        // The first spider's plane stands for the whole group; with no spiders there is none.
        get { return level_data.AllSpiders.Count > 0 ? level_data.AllSpiders[0].CurrentGamePlane : null; }
    }

    protected override void Start()
    {
        base.Start();
    }

    private void LateUpdate()
    {
        // Look for all active spiders and determine their absolute average position
        Vector3 absoluteAveragePos = Vector3.zero;
        foreach (Spider S in level_data.AllSpiders)
        {
            absoluteAveragePos += S.transform.position;
        }

        // With no spiders the sum is left at zero rather than divided by a zero count.
        if (level_data.AllSpiders.Count > 0)
            absoluteAveragePos /= level_data.AllSpiders.Count;

        CameraProperties props = camera_manager.GetMergedCameraProperties();

        float followDistance = camera_manager.AdjustDistanceForDevice(props.FollowDistance);
        
        if (level_data.AllSpiders.Count == 2)
        {
            // Make sure we are not zoomed in too close to see both spiders at once.
            Vector2 pos1 = level_data.AllSpiders[0].Position2;
            Vector2 pos2 = level_data.AllSpiders[1].Position2;
            float width = Mathf.Abs(pos2.x - pos1.x);
            float height = Mathf.Abs(pos2.y - pos1.y);

            // Example: spiders 400 apart in x and 100 in y give the distance for a 400-wide view
            // plus padding. The larger of the width and height distances replaces the follow
            // distance only if it is greater.
            float widthDist =  camera_manager.GetCameraDistanceForTargetWidth(width) + coop_camera_padding;
            float heightDist = camera_manager.GetCameraDistanceForTargetHeight(height) + coop_camera_padding;

            float distToRevert = Mathf.Max(widthDist, heightDist);

            if (distToRevert > followDistance)
            {
                followDistance = distToRevert;
            }
        }

        float zoomInterpolationAlpha;
        zoomInterpolationAlpha = TSMath.MakeFrameRateIndependent(coop_zoom_interp_alpha, UpdateInTk2DTime);

        camera_manager.CurrentDistance = update_immediately ? followDistance : Mathf.Lerp(camera_manager.CurrentDistance, followDistance, zoomInterpolationAlpha);

        Vector3 final_position = absoluteAveragePos + props.m_PositionOffset + target_offset;
        final_position = camera_manager.ClampTargetForGamePlane(final_position, AssociatedGamePlane, props.m_ClampMin, props.m_ClampMax, false);
        float followInterpolationAlpha = camera_manager.GetCurrentFollowInterpAlpha(props, UpdateInTk2DTime);
        camera_manager.BasePosition = update_immediately ? final_position : Vector3.Lerp(camera_manager.BasePosition, final_position, followInterpolationAlpha);
        game_camera.transform.rotation = Quaternion.identity;

        update_immediately = false;
        camera_manager.ResetMergedCameraProperties();
    }
    
    public override bool IsFinished()
    {
        return false;
    }

    public bool WantsSplitScreen()
    {
        CameraProperties curProps = camera_manager.GetCurrentCameraProperties();
        switch (curProps.m_SplitScreenStrategy)
        {
            case SplitScreenStrategy.SWITCH_ON_SPIDER_DISTANCE:
                // Splits only once the current zoom distance exceeds the threshold; otherwise it
                // falls through to false.
                if (camera_manager.CurrentDistance > curProps.ActivateSplitScreenDistance)
                    return true;
                break;
            case SplitScreenStrategy.ALWAYS_SPLIT_SCREEN:
                return true;
            case SplitScreenStrategy.ALWAYS_MULTI_FOLLOW:
                return false;
        }

        // Any other strategy keeps the shared view.
        return false;
    }
}
