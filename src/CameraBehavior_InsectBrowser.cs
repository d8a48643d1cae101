/*
 * Lets the player drag-pan a camera over an insect browser and eases the camera manager toward the
 * result each frame. Update turns mouse drag deltas into look_offset. LateUpdate adds that offset
 * to target_position once, clears it, clamps the target to the game plane, and lerps both the
 * camera distance and the base position toward their targets. OnEnable starts from
 * initial_transform, which the zoomed-in insect behavior sets when it is disabled.
 * SetSelectedInsectItem moves the target to a picked item.
 */
using UnityEngine;

public class CameraBehavior_InsectBrowser : CameraBehavior
{
	// Declarations
	public GamePlane game_plane;

	public tk2dUIItem selected_ui_item;

	public Vector2 look_offset = Vector2.zero;

	public Vector3 target_position = Vector3.zero;

	/// <summary>
	/// Zero means no drag is in progress, so the first pressed frame only records a position and
	/// produces no offset.
	/// </summary>
	public Vector3 previous_mouse_position;

	private float accumulated_pinch_magnitude;

	private const float kPinchToZoomThreshold = 30f;

	public float map_camera_zoom_alpha = 0.05f;

	public float kTouchPanSpeedMultiplier = 5f;

	public Transform initial_transform;
	
	public override void OnEnable()
	{
		base.OnEnable();
		target_position = initial_transform.position;
		previous_mouse_position = Input.mousePosition;
		Gesture.onPinchE += new Gesture.PinchHandler(this.OnPinch);
	}

	private void OnDisable()
	{
		Gesture.onPinchE -= new Gesture.PinchHandler(this.OnPinch);
	}

	private void OnPinch(PinchInfo pinfo)
	{
		// A pinch that reverses direction clears the sum instead of adding to it: a sum of -5
		// followed by +2 becomes 0, and the +2 is dropped.
		if ((this.accumulated_pinch_magnitude < -0.0001f && pinfo.magnitude > 0f) || (this.accumulated_pinch_magnitude > 0.0001f && pinfo.magnitude < 0f))
		{
			this.accumulated_pinch_magnitude = 0f;
		}
		else
		{
			this.accumulated_pinch_magnitude += pinfo.magnitude;
			if (this.accumulated_pinch_magnitude < 30f)
			{
			}
		}
	}

	public override void Update()
	{
		base.Update();
		if (Input.GetMouseButton(0))
		{
			if (!TSMath.IsNearlyZero(this.previous_mouse_position))
			{
				// Previous minus current moves the camera against the drag: a move from (100,50)
				// to (110,50) gives (-10,0), which is scaled by 5 to (-50,0).
				this.look_offset = this.previous_mouse_position - Input.mousePosition;
				this.look_offset *= this.kTouchPanSpeedMultiplier;
			}
			this.previous_mouse_position = Input.mousePosition;
		}
		else
		{
			this.previous_mouse_position = Vector2.zero;
		}
		// The pinch sum is cleared whenever exactly two touches are not down.
		if (Input.touches.Length != 2)
		{
			if (!Mathf.Approximately(this.accumulated_pinch_magnitude, 0f))
			{
				this.accumulated_pinch_magnitude = 0f;
			}
		}
	}

	public void SetSelectedInsectItem(tk2dUIItem item)
	{
		if (item == null)
		{
			return;
		}
		this.selected_ui_item = item;
		this.target_position = new Vector3(this.selected_ui_item.transform.position.x, this.selected_ui_item.transform.position.y, 1f);
	}

	private void LateUpdate()
	{
		CameraProperties gameplayCameraProperties = this.game_plane.camera_properties;
		float desiredDistance = this.camera_manager.AdjustDistanceForDevice(gameplayCameraProperties.FollowDistance);
		desiredDistance = Mathf.Min(desiredDistance, gameplayCameraProperties.MaxCameraDistance);
		float smoothingD = TSMath.MakeFrameRateIndependent(this.map_camera_zoom_alpha, false);
		this.camera_manager.CurrentDistance = Mathf.Lerp(this.camera_manager.CurrentDistance, desiredDistance, smoothingD);

		// Target position
		this.target_position += TSMath.Vector2_To_Vector3(this.look_offset);
		this.look_offset = Vector2.zero;
		this.target_position = this.camera_manager.ClampTargetForGamePlane(this.target_position, this.game_plane, gameplayCameraProperties.m_ClampMin, gameplayCameraProperties.m_ClampMax, false);
		float smoothingZ = TSMath.MakeFrameRateIndependent(this.map_camera_zoom_alpha, false);
		this.camera_manager.BasePosition = Vector3.Lerp(this.camera_manager.BasePosition, this.target_position, smoothingZ);

		// Rotation
        transform.rotation = Quaternion.identity;
	}
}
