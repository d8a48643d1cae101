/*
 * Drives a decaying camera shake while the component is enabled and exposes it as a 2D position
 * offset and a zoom distance offset. OnEnable resets the timer and the damped ranges and picks the
 * first random target. Each Update moves the position interpolator toward random targets at
 * shifting angles and computes the zoom offset as a sine whose amplitude is damped at every
 * downward zero crossing. Once ShakeTime has passed, both offsets ease back to zero, and the
 * component disables itself when both interpolators return true. SetInitialDirection shapes the
 * first target only if it is called before enabling.
 */
using UnityEngine;

public class CameraShakeProfile : MonoBehaviour
{
   public ShakeType ShakeID;
   public float ShakeMinTime;
   public float ShakeMaxTime;
   public float ShakeResetInterpolatorTime = 0.1f;
   public float ShakeAngleOffsetMin;
   public float ShakeAngleOffsetMax;
   public float ShakeMinDistance;
   public float ShakeMaxDistance;
   public float ShakeTime;
   public float ShakeDamping;
   public float ShakeDistanceMagnitude;
   public float ShakeDistanceTimeScalar;

   SmoothInterpolator2D ShakePositionInterpolator = new SmoothInterpolator2D();
   SmoothInterpolator1D ShakeDistanceInterpolator = new SmoothInterpolator1D();

   private float current_shake_zoom_distance;
   private float current_shake_dist_magnitude;
   private float shake_timer;
   private float current_shake_degrees;
   private float current_shake_min_distance;
   private float current_shake_max_distance;

   public float ShakeDistResetInterpolatorTime = 0.25f;


   /// <summary>
   /// Copies the tunable settings only, not the running state. enabled is copied last, after the
   /// settings are in place.
   /// </summary>
   public void CopyData( CameraShakeProfile other )
   {
      ShakeID = other.ShakeID;
      ShakeMinTime = other.ShakeMinTime;
      ShakeMaxTime = other.ShakeMaxTime;
      ShakeAngleOffsetMin = other.ShakeAngleOffsetMin;
      ShakeAngleOffsetMax = other.ShakeAngleOffsetMax;
      ShakeMinDistance = other.ShakeMinDistance;
      ShakeMaxDistance = other.ShakeMaxDistance;
      ShakeTime = other.ShakeTime;
      ShakeDamping = other.ShakeDamping;
      ShakeDistanceMagnitude = other.ShakeDistanceMagnitude;
      ShakeDistanceTimeScalar = other.ShakeDistanceTimeScalar;
      ShakeResetInterpolatorTime = other.ShakeResetInterpolatorTime;
      ShakeDistResetInterpolatorTime = other.ShakeDistResetInterpolatorTime;
      enabled = other.enabled;
   }

   void OnEnable()
   {
      shake_timer = 0.0f;
      current_shake_min_distance = ShakeMinDistance;
      current_shake_max_distance = ShakeMaxDistance;
      current_shake_dist_magnitude = ShakeDistanceMagnitude;
      SetShakePositionInterpolator();
      SetShakeDistanceInterpolator();
   }

   public void SetInitialDirection( Vector2 direction )
   {
      // Sets the angle that later targets add their random offsets to, 90 degrees less than the
      // angle TSMath gives for direction.
      current_shake_degrees = TSMath.VectorToDegrees( direction ) - 90.0f;
   }

   void Update()
   {
      float prev_time = shake_timer;
      shake_timer += Time.deltaTime;
      if ( shake_timer > ShakeTime )
      {
         // True only on the first frame past ShakeTime, so the reset interpolators are set up
         // once, starting from the current offsets.
         if ( prev_time <= ShakeTime )
         {
            ShakePositionInterpolator.Setup( ShakePositionInterpolator.GetValue(), Vector2.zero, ShakeResetInterpolatorTime, INTERP.SmoothStep, 0.0f );
            ShakeDistanceInterpolator.Setup( current_shake_zoom_distance, 0.0f, ShakeDistResetInterpolatorTime, INTERP.Cosine, 0.0f );
         }
         // change imputs to reset to zero over a short time period
         bool bPositionInterpolated = ShakePositionInterpolator.Interpolate( Time.deltaTime );
         bool bDistanceIntepolator = ShakeDistanceInterpolator.Interpolate( Time.deltaTime );
         current_shake_zoom_distance = ShakeDistanceInterpolator.GetValue();

         if ( bPositionInterpolated && bDistanceIntepolator )
         {
            enabled = false;
         }
         return;
      }

      bool bInterpolated = ShakePositionInterpolator.Interpolate( Time.deltaTime );
      if ( bInterpolated )
      {
         SetShakePositionInterpolator();
      }
      // Example: with ShakeDistanceTimeScalar π the sine falls through zero at shake_timer 1, 3, 5
      // and so on. With ShakeDamping 0.5 and a starting magnitude of 1, the amplitude becomes 0.5
      // after 1 s and 0.25 after 3 s.
      float test_zoom_time = shake_timer * ShakeDistanceTimeScalar;
      float last_distance = current_shake_zoom_distance;
      current_shake_zoom_distance = Mathf.Sin( test_zoom_time ) * current_shake_dist_magnitude;
      // Only downward crossings count: positive to zero or below, or zero or above to negative. A
      // rise from negative to positive leaves the amplitude alone, so damping happens once per
      // sine period.
      if ( ( last_distance > 0.0f && current_shake_zoom_distance <= 0.0f )
          || ( current_shake_zoom_distance < 0.0f && last_distance >= 0.0f ) )
      {
         // damp this out
         current_shake_dist_magnitude *= ShakeDamping;
      }

   }

   public Vector2 GetShakeLocationOffset()
   {
      return ShakePositionInterpolator.GetValue();
   }

   public float GetShakeDistanceOffset()
   {
      return current_shake_zoom_distance;
   }

   /// <summary>
   /// Each new target turns by a random angle from the current heading and lies at a random
   /// distance within the current range, which then shrinks by ShakeDamping: min 1, max 2 and
   /// damping 0.8 give 0.8 to 1.6 next time. Interpolation starts from the current offset, so
   /// changing target causes no jump.
   /// </summary>
   void SetShakePositionInterpolator()
   {
      // change directions
      float degree_offset = Random.Range( ShakeAngleOffsetMin, ShakeAngleOffsetMax );
      current_shake_degrees += degree_offset;
      Vector2 rotation = TSMath.DegreesToVector( current_shake_degrees );

      // compute new distance target
      float distance = Random.Range( current_shake_min_distance, current_shake_max_distance );
      Vector2 direction = rotation * distance;

      // safe these for next time
      current_shake_min_distance *= ShakeDamping;
      current_shake_max_distance *= ShakeDamping;

      // compute time to shake in this direction
      float interp_time = Random.Range( ShakeMinTime, ShakeMaxTime );
      ShakePositionInterpolator.Setup( ShakePositionInterpolator.GetValue(), direction, interp_time, INTERP.SmoothStep, 0.0f );
   }

   void SetShakeDistanceInterpolator()
   {

   }
}
