/*
 * Follows one spider and supplies the target_offset that FollowTarget's LateUpdate adds to the
 * camera position. In top-down mode the offset eases toward a point top_down_offset ahead of the
 * spider's facing. In side view it can come from a 30-entry rolling average of the surface normal,
 * or of the falling direction while airborne, scaled by side_view_normal_offset. A pinch, or
 * releasing the zoom button while grounded and still, toggles free look. NotifySpiderLanded
 * refills the average so the offset settles at once.
 */
using UnityEngine;

[AddComponentMenu("Camera/Camera Behavior - Follow Spider")]
public class CameraBehavior_FollowSpider : CameraBehavior_FollowTarget
{
    public override GamePlane AssociatedGamePlane
    {
        // Only a Spider target yields a plane; any other GameObject2D gives null.
        get { Spider S = target_object as Spider; return (S) ? S.CurrentGamePlane : null; }
    }

    public bool AllowZoomToggle = true;

    const float kPinchToZoomThreshold = 30;
    private float accumulated_pinch_magnitude = 0.0f;

    [Header("Surface Normal Offset")]
    public bool bUseGroundNormalForOffset = false;
    public float side_view_normal_offset;
    private int current_offset_window_index = 0;
    public bool bClearNormalOffsetInAir = false;
    public bool bTrailNormalOffsetInAir = true;
    public bool bNormalOffsetCardinalOnly = false;
    private bool bUpdateOffsetImmediate = false;
    /// <summary>
    /// Ring buffer of recent offsets; its length sets how many samples are averaged.
    /// </summary>
    private Vector3[] average_window = new Vector3[30];

    [Header("Top Down")]
    public float top_down_offset = 100.0f;
    public float top_down_interp_alpha = 0.04f;

    protected override void Start()
    {
        base.Start();
    }

    public override void OnEnable()
    {
        base.OnEnable();
        
        // Zeroing the window makes the side offset grow in from nothing rather than resume old
        // samples.
        for( int i = 0; i < average_window.Length; ++i )
        {
            average_window[i] = Vector3.zero;
        }

        // Both the subscription and the matching unsubscribe in OnDisable depend on
        // AllowZoomToggle.
        if (AllowZoomToggle)
        {
            Gesture.onPinchE += OnPinch;
        }
    }

    private void OnDisable()
    {
        if (AllowZoomToggle)
        {
            Gesture.onPinchE -= OnPinch;
        }
    }

    private void OnPinch( PinchInfo pinfo)
    {
        // Pinch magnitudes are summed while they keep one sign; a sign change resets the sum and
        // drops that sample. Example: with a scale factor of 1, samples of 12, 12 and 10 pass 30
        // on the third and toggle free look.
        if ((accumulated_pinch_magnitude < -0.0001f && pinfo.magnitude > 0) || (accumulated_pinch_magnitude > 0.0001f && pinfo.magnitude < 0))
        {
            // reset when the direction switches
            accumulated_pinch_magnitude = 0;
        }
        else
        {
            accumulated_pinch_magnitude += pinfo.magnitude;
            if (accumulated_pinch_magnitude > kPinchToZoomThreshold * Spider.CameraScaleFactor)
            {
                camera_manager.ToggleCameraFreeLook();
            }
        }
    }
    
    
    public override void Update()
    {
        base.Update();
        Spider S = target_object as Spider;

        if (AllowZoomToggle)
        {
            // The button toggle needs the spider grounded with a centered stick. Returning skips
            // this frame's offset update.
            if (S && (S).SpiderInput.GetControlForButtonID(ButtonID.TOGGLE_ZOOM).WasReleased
                && !S.IsInAir && TSMath.IsNearlyZero(S.SpiderInput.GetStickDirection()))
            {
                camera_manager.ToggleCameraFreeLook();
                return;
            }
        }

        // A leftover pinch sum is discarded whenever the touch count is not two.
        if (Input.touches.Length != 2 && !Mathf.Approximately(accumulated_pinch_magnitude, 0.0f))
        {
            accumulated_pinch_magnitude = 0;
        }

        //If we are in topdown mode then we move the camera interpolated 100 in the direction the spider is facing.
        float top_down_lerp_val = TSMath.MakeFrameRateIndependent(top_down_interp_alpha, false);
        if (S && S.IsTopDown())
        {
            if (S.IsTopDownJumping)
            {
                // During a top-down jump the offset snaps to the lead point instead of easing.
                top_down_lerp_val = 1.0f;
            }
            Vector2 off_val = S.ForwardVector * top_down_offset;
            Vector3 off_vector = new Vector3(off_val.x, off_val.y, 0);
            target_offset = Vector3.Lerp(target_offset, off_vector, top_down_lerp_val);
        }
        else
        {
            if (bUseGroundNormalForOffset && S)
            {
                Vector3 norm_off = Vector3.zero;
                norm_off = GetAveragedOffset(S);
                
                // Uses the same properties source as FollowTarget's LateUpdate, so the offset
                // eases at the camera's follow rate.
                CameraProperties cp = (CinematicOverrideProps != null) ? CinematicOverrideProps : camera_manager.GetCurrentCameraProperties();
                float offset_interp = camera_manager.GetCurrentFollowInterpAlpha(cp, UpdateInTk2DTime);

                if (bUpdateOffsetImmediate)
                {
                    offset_interp = 1.0f;
                    bUpdateOffsetImmediate = false;
                }
                
                target_offset = Vector3.Lerp(target_offset, norm_off, offset_interp);
            }
            else
            {
                // Without a normal offset, the offset eases back to zero at the top-down rate.
                target_offset = Vector3.Lerp(target_offset, Vector3.zero, top_down_lerp_val);
            }
        }

    }

    Vector3 GetAveragedOffset(Spider spider)
    {
        bool bMultiAverage = false;
        Vector3 offset = Vector3.zero;
        offset = spider.NormalVector * side_view_normal_offset;
        // Clearing in air comes first and trailing replaces it, so with both flags set the trail
        // wins.
        if (bClearNormalOffsetInAir && spider.IsInAir)
            offset = Vector3.zero;
        
        if (bTrailNormalOffsetInAir && spider.IsInAir)
        {
            bMultiAverage = true;
            Vector2 vel = spider.FallingVelocity;
            // Points opposite the falling velocity; a zero velocity normalizes to zero and gives
            // no offset.
            offset = -vel.normalized * side_view_normal_offset;
        }
        
        // Snapping to one of four axes before rescaling keeps the offset at a fixed length.
        if( bNormalOffsetCardinalOnly && !TSMath.IsNearlyZero( offset ) )
        {
            offset.Normalize();
            Vector2 cardinal = GetClosestCardinalDirection(offset);
            offset = cardinal * side_view_normal_offset;
            
        }
        average_window[current_offset_window_index++] = offset;
        if (current_offset_window_index >= average_window.Length)
        {
            current_offset_window_index = 0;
        }
        
        // While trailing in air, three samples are written per frame, so the average swings toward
        // the new direction three times faster.
        if (bMultiAverage)
        {
            average_window[current_offset_window_index++] = offset;
            if (current_offset_window_index >= average_window.Length)
            {
                current_offset_window_index = 0;
            }
            
            average_window[current_offset_window_index++] = offset;
            if (current_offset_window_index >= average_window.Length)
            {
                current_offset_window_index = 0;
            }
        }

        Vector3 sum = Vector3.zero;
        for (int i = 0; i < average_window.Length; ++i)
        {
            sum += average_window[i];
        }

        // Dividing by the full length lets zeroed slots pull the result toward zero. Example: one
        // sample of (0,30,0) among 29 zero slots averages to (0,1,0).
        Vector3 adjusted = sum / average_window.Length;
        return adjusted;
    }

    public void NotifySpiderLanded( Spider spider )
    {
        Vector3 offset = spider.NormalVector * side_view_normal_offset;
        for (int i = 0; i < average_window.Length; ++i)
        {
            average_window[i] = offset;
        }
    }

    Vector2 GetClosestCardinalDirection( Vector2 dir )
    {
        // Angle bands: above 135 gives -up, above 45 gives -right, above -45 gives up, and
        // anything else gives right.
        float adir = TSMath.VectorToDegrees( dir );
        if( adir > 135 )
        {
            return -Vector2.up;
        }
        else if( adir > 45 )
        {
            return -Vector2.right;
        }
        else if( adir > -45 )
        {
            return Vector2.up;
        }
        else
        {
            return Vector2.right;
        }
    }
    
    public override bool IsFinished()
    {
        // Ends through the timer only while cinematic override properties are set; otherwise it
        // runs until replaced.
        if( CinematicOverrideProps != null )
        {
            return base.IsFinished();
        }
        return false;
    }

    public override void NotifySpider( Spider S ) 
    {
        target_object = S;
    }
}
