/*
 * Moves the camera to look at a target transform on a game plane. OnEnable derives the target
 * distance (meters converted to world space, adjusted for the letterbox or the device, then capped
 * at the maximum unless told to ignore it) and sets up a distance and a location interpolator.
 * LateUpdate advances them in either Unity or tk2d UI time and clamps the location to the plane.
 * The behavior counts as finished only when the base timer has expired and both interpolators have
 * arrived.
 */
using UnityEngine;

[AddComponentMenu("Camera/Camera Behavior - Look At")]
public class CameraBehavior_LookAt : CameraBehavior
{
	// Declarations
	public Transform target_transform;

	public GamePlane target_game_plane;

	public float target_distance;

	public bool bIgnoreMaxCameraDistance;

	public INTERP interpolation_type;

	/// <summary>
	/// When set, the location starts at its end point and LateUpdate runs inside OnEnable, so the
	/// position jumps at once while the distance still interpolates.
	/// </summary>
	public bool update_immediately;

	public float interpolation_time = 1f;

	public bool bAdjustDistanceForDevice = true;

	public bool bClampLocationToPlane = true;

    private SmoothInterpolator1D distance_interp = new SmoothInterpolator1D();

	private SmoothInterpolator2D location_interp = new SmoothInterpolator2D();

	public bool block_spider_movement = true;

	/// <summary>
	/// Holds the letterbox bar height in y; it widens the clamp range by that amount at both ends.
	/// </summary>
	private Vector2 letterbox_offset = Vector2.zero;

	public override GamePlane AssociatedGamePlane
	{
		get
		{
			return this.target_game_plane;
		}
	}

	public override void OnEnable()
	{
		base.OnEnable();
		if (this.target_game_plane == null)
		{
			GamePlaneManager gameplane_manager = GameEngine.Singleton.GetComponent<GamePlaneManager>();
			this.target_game_plane = gameplane_manager.GetPlaneByWorldTransform(this.target_transform);
		}
		if (this.target_game_plane == null)
		{
			Debug.LogError("No target game plane specified.  WHAT THE FUCK, FIX THIS SHIT MOTHERFUCKER", base.gameObject);
		}
		CameraProperties camera_props = this.camera_manager.GetCurrentCameraProperties();
		this.letterbox_offset = Vector2.zero;
		float target_distance = this.target_distance * GameEngine.Singleton.MetersToWorldSpace;
		// Letterbox adjustment takes precedence, so bAdjustDistanceForDevice has no effect while a
		// letterbox is active.
		if (HUDManager.Singleton.IsLetterboxActive())
		{
			target_distance = this.camera_manager.AdjustDistanceForLetterbox(target_distance);
			this.letterbox_offset = new Vector2(0f, (float)HUDManager.Singleton.m_Letterbox.bar_height);
		}
		else if (this.bAdjustDistanceForDevice)
		{
			target_distance = this.camera_manager.AdjustDistanceForDevice(target_distance);
		}
		if (!this.bIgnoreMaxCameraDistance)
		{
			// For example, a target of 40 with a MaxCameraDistance of 30 gives 30.
			target_distance = Mathf.Min(target_distance, camera_props.MaxCameraDistance);
		}
		this.distance_interp.Setup(this.camera_manager.CurrentDistance, target_distance, this.interpolation_time, this.interpolation_type, 0f);
		// Vector3 to Vector2 conversion drops z from both ends of the pan.
		Vector2 start_pos = this.camera_manager.BasePosition;
		Vector2 end_pos = this.target_transform.position;
		if (this.update_immediately)
		{
			this.location_interp.Setup(end_pos, end_pos, this.interpolation_time, this.interpolation_type, 0f);
			this.LateUpdate();
		}
		else
		{
			this.location_interp.Setup(start_pos, end_pos, this.interpolation_time, this.interpolation_type, 0f);
		}
	}

	private new void LateUpdate()
	{
		CameraProperties camera_props = this.camera_manager.GetCurrentCameraProperties();
		float deltaTime = Time.deltaTime;
		if (base.UpdateInTk2DTime)
		{
			deltaTime = tk2dUITime.deltaTime;
		}
		this.distance_interp.Interpolate(deltaTime);
		this.camera_manager.CurrentDistance = this.distance_interp.GetValue();
		this.location_interp.Interpolate(deltaTime);
		Vector2 pos_xy = this.location_interp.GetValue();
		Vector3 pos = new Vector3(pos_xy.x, pos_xy.y);
		// With a bar height of 40, the y clamp limits move 40 down and 40 up; the last argument is
		// the inverse of bClampLocationToPlane.
		pos = this.camera_manager.ClampTargetForGamePlane(pos, this.target_game_plane, camera_props.ScreenAdjustedClampMin - this.letterbox_offset, camera_props.ScreenAdjustedClampMax + this.letterbox_offset, !this.bClampLocationToPlane);
		this.camera_manager.BasePosition = pos;
	}

	public override bool IsFinished()
	{
		return base.HasTimerExpired() && this.distance_interp.IsAtTarget() && this.location_interp.IsAtTarget();
	}

	public override bool DoesCameraBlockSpiderMovement()
	{
		return this.block_spider_movement;
	}
}
