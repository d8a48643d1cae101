/*
 * Frames a windowsill scene with a target object and a zoom distance chosen by aspect ratio. The
 * distance is converted to the width it would show at 16:9, then back to a distance for the actual
 * screen, so the horizontal coverage matches 16:9. Distance and position ease in with a
 * frame-rate-independent alpha, or snap on the frame after update_immediately is set.
 */
using UnityEngine;

public class CameraBehavior_WeatherWindowsill : CameraBehavior
{
	// Declarations
	public GamePlane game_plane;

	public Transform target_object_4x3;

	public Transform target_object_16x9;

	public float ZoomDistance4x3 = 22f;

	public float ZoomDistance16x9 = 31f;

	public bool update_immediately;

	private Vector3 target_position = Vector3.zero;

	public float map_camera_zoom_alpha = 0.05f;
	
	public override void OnEnable()
	{
		base.OnEnable();
		this.target_position = Vector3.zero;
	}

	private new void LateUpdate()
	{
		CameraProperties gameplayCameraProperties = this.game_plane.camera_properties;
		bool use_16x9 = false;
		// 16:10 (1.6) and 16:9 (1.78) count as wide; 4:3 (1.33) does not.
		if (Camera.main.aspect >= 1.6f)
		{
			use_16x9 = true;
		}
		float target_dist;
		if (use_16x9)
		{
			target_dist = this.ZoomDistance16x9 * GameEngine.Singleton.MetersToWorldSpace;
		}
		else
		{
			target_dist = this.ZoomDistance4x3 * GameEngine.Singleton.MetersToWorldSpace;
		}
		float target_width = this.camera_manager.GetCameraWidthForTargetDistance(target_dist, 16f / 9f);
		target_dist = this.camera_manager.GetCameraDistanceForTargetWidth(target_width);
		float smoothingD = TSMath.MakeFrameRateIndependent(this.map_camera_zoom_alpha, false);
		this.camera_manager.CurrentDistance = ((!this.update_immediately) ? Mathf.Lerp(this.camera_manager.CurrentDistance, target_dist, smoothingD) : target_dist);
		if (use_16x9)
		{
			this.target_position = this.target_object_16x9.position;
		}
		else
		{
			this.target_position = this.target_object_4x3.position;
		}
		this.target_position = this.camera_manager.ClampTargetForGamePlane(this.target_position, this.game_plane, gameplayCameraProperties.m_ClampMin, gameplayCameraProperties.m_ClampMax, false);
		float smoothingZ = TSMath.MakeFrameRateIndependent(this.map_camera_zoom_alpha, false);
		this.camera_manager.BasePosition = ((!this.update_immediately) ? Vector3.Lerp(this.camera_manager.BasePosition, this.target_position, smoothingZ) : this.target_position);
		base.transform.rotation = Quaternion.identity;
		// update_immediately is one-shot and is cleared after a single snap.
		this.update_immediately = false;
	}
}
