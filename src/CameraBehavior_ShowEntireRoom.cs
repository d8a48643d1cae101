/*
 * Frames the whole room from the level-complete camera properties, using its clamp rectangle as
 * the room. The distance is the smaller of the distances that fit the room's height or its width,
 * so one axis fills the screen and the other overflows. The camera pans along the overflowing axis
 * between two end points and reverses each time the pan interpolator arrives. Nothing happens
 * while planes are transitioning or when no plane is current. A plane change or Clear restarts the
 * pan.
 */
using UnityEngine;

[AddComponentMenu("Camera/Camera Behavior - Show Entire Room")]
public class CameraBehavior_ShowEntireRoom : CameraBehavior
{
	// Declarations
	private SmoothInterpolator2D room_pan_interpolator = new SmoothInterpolator2D();

	/// <summary>
	/// A change of plane from this value restarts the pan; Clear nulls it so the next frame
	/// restarts even on the same plane.
	/// </summary>
	private GamePlane last_game_plane;

	public bool update_immediately;

	public INTERP pan_interp_type;

	public float pan_interp_time = 5f;

	private bool interpolator_initialized;

	private new void LateUpdate()
	{
		CameraProperties camera_properties = this.camera_manager.GetLevelCompleteCameraProperties();
		GamePlaneManager gameplane_manager = GameEngine.Singleton.gameObject.GetComponent<GamePlaneManager>();
		if (gameplane_manager.IsTransitioningToNewPlane)
		{
			return;
		}
		GamePlane current_game_plane = gameplane_manager.CurrentGamePlane;
		if (current_game_plane == null)
		{
			return;
		}
		float pan_time = this.pan_interp_time;
		// A per-plane value above 0.0001 overrides pan_interp_time.
		if (current_game_plane.override_level_complete_camera_time > 0.0001f)
		{
			pan_time = current_game_plane.override_level_complete_camera_time;
		}
		if (current_game_plane != this.last_game_plane)
		{
			this.update_immediately = true;
			this.last_game_plane = current_game_plane;
			this.interpolator_initialized = false;
		}
		float target_height = camera_properties.m_ClampMax.y - camera_properties.m_ClampMin.y;
		float target_width = camera_properties.m_ClampMax.x - camera_properties.m_ClampMin.x;
		float target_distance_height = this.camera_manager.GetCameraDistanceForTargetHeight(target_height);
		float target_distance_width = this.camera_manager.GetCameraDistanceForTargetWidth(target_width);
		float target_dist = 0f;
		Vector3 target_pos = Vector3.zero;
		this.update_immediately = true;
		// The closer of the two distances wins. For a 40-wide, 10-high room at aspect 16/9, the
		// height fits, the visible width is 17.78, and the excess is 22.22, so the pan runs from
		// center - 11.11 to center + 11.11.
		target_dist = Mathf.Min(target_distance_width, target_distance_height);
		Vector2 screen_center = (camera_properties.m_ClampMin + camera_properties.m_ClampMax) * 0.5f;
		if (target_distance_height < target_distance_width)
		{
			float screen_target_width = target_height * Camera.main.aspect;
			float excess_width = target_width - screen_target_width;
			float excess_width_half = excess_width * 0.5f;
			Vector2 pos_a = screen_center + new Vector2(-excess_width_half, 0f);
			Vector2 pos_b = screen_center + new Vector2(excess_width_half, 0f);
			if (!this.interpolator_initialized || this.room_pan_interpolator.IsAtTarget())
			{
				// The first pan, or one whose last target sat within 1 unit of pos_a, runs a to b;
				// otherwise it runs b to a.
				if (!this.interpolator_initialized || this.room_pan_interpolator.Target.x <= pos_a.x + 1f)
				{
					this.room_pan_interpolator.Setup(pos_a, pos_b, pan_time, this.pan_interp_type, 0f);
				}
				else
				{
					this.room_pan_interpolator.Setup(pos_b, pos_a, pan_time, this.pan_interp_type, 0f);
				}
				this.interpolator_initialized = true;
			}
		}
		else
		{
			float screen_target_height = target_width / Camera.main.aspect;
			float excess_height = target_height - screen_target_height;
			float excess_height_half = excess_height * 0.5f;
			Vector2 pos_a2 = screen_center + new Vector2(0f, -excess_height_half);
			Vector2 pos_b2 = screen_center + new Vector2(0f, excess_height_half);
			if (!this.interpolator_initialized || this.room_pan_interpolator.IsAtTarget())
			{
				if (!this.interpolator_initialized || this.room_pan_interpolator.Target.y <= pos_a2.y + 0.1f)
				{
					// Vertical pans use Linear regardless of pan_interp_type, and use a 0.1
					// tolerance instead of 1.
					this.room_pan_interpolator.Setup(pos_a2, pos_b2, pan_time, INTERP.Linear, 0f);
				}
				else
				{
					this.room_pan_interpolator.Setup(pos_b2, pos_a2, pan_time, INTERP.Linear, 0f);
				}
				this.interpolator_initialized = true;
			}
		}
		this.room_pan_interpolator.Interpolate(tk2dUITime.deltaTime);
		Vector2 pan_vec = this.room_pan_interpolator.GetValue();
		// The pan value is plane-local and is converted to world space before clamping.
		target_pos = CameraProperties.LocalToWorldPosition(current_game_plane, pan_vec);
		target_pos = this.camera_manager.ClampTargetForGamePlane(target_pos, current_game_plane, camera_properties.m_ClampMin, camera_properties.m_ClampMax, false);
		float smoothingD = this.camera_manager.GetCurrentZoomInterpAlpha(camera_properties, base.UpdateInTk2DTime);
		// update_immediately was set true above, so the distance and the position below are both
		// assigned directly.
		this.camera_manager.CurrentDistance = ((!this.update_immediately) ? Mathf.Lerp(this.camera_manager.CurrentDistance, target_dist, smoothingD) : target_dist);
		float smoothingZ = (!base.UpdateInTk2DTime) ? this.camera_manager.GetCurrentFollowInterpAlpha(camera_properties, false) : this.camera_manager.GetCurrentFollowInterpAlpha(camera_properties, true);
		this.camera_manager.BasePosition = ((!this.update_immediately) ? Vector3.Lerp(this.camera_manager.BasePosition, target_pos, smoothingZ) : target_pos);
		// This clears the flag after use.
		this.update_immediately = false;
	}

	public override bool DoesCameraBlockSpiderMovement()
	{
		return true;
	}

	/// <summary>
	/// Forces the pan to restart on the next LateUpdate.
	/// </summary>
	public void Clear()
	{
		this.last_game_plane = null;
	}
}
