/*
 * Camera for the world map. While a chunk is selected, each LateUpdate sets the camera distance
 * directly from the chunk's zoom distance, recomputed to keep the horizontal coverage of 16:9. It
 * then eases the base position toward the chunk's camera target, clamped to the game plane. Pinch
 * gestures are summed the same way as in the insect browser, resetting on a direction change. The
 * button and transform hooks only set target_position.
 */
using UnityEngine;

public class CameraBehavior_WorldMapLevelSelect : CameraBehavior
{
	// Declarations
	public GamePlane game_plane;

	public bool update_immediately;

	private float accumulated_pinch_magnitude;

	private const float kPinchToZoomThreshold = 30f;

	/// <summary>
	/// This is set by NotifyMapChunkSelected and read each LateUpdate.
	/// </summary>
	private WorldMapChunk m_SelectedChunk;

	public float map_camera_zoom_alpha = 0.05f;

	public Vector3 target_position = Vector3.zero;
	
	public override void OnEnable()
	{
		base.OnEnable();
		Gesture.onPinchE += new Gesture.PinchHandler(this.OnPinch);
		this.target_position = Vector3.zero;
	}

	private void OnDisable()
	{
		Gesture.onPinchE -= new Gesture.PinchHandler(this.OnPinch);
	}

	private void OnPinch(PinchInfo pinfo)
	{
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
	}

	private new void LateUpdate()
	{
		CameraProperties gameplayCameraProperties = this.game_plane.camera_properties;
		// Nothing is followed while no chunk is selected; a null chunk is stored as is.
		if (this.m_SelectedChunk == null)
		{
			return;
		}
		float target_dist = this.m_SelectedChunk.GetZoomDistance() * GameEngine.Singleton.MetersToWorldSpace;
		// 1.7777778 is 16/9, so the chunk distance is treated as a 16:9 distance.
		float target_width = this.camera_manager.GetCameraWidthForTargetDistance(target_dist, 1.7777778f);
		target_dist = this.camera_manager.GetCameraDistanceForTargetWidth(target_width);
		// The distance snaps every frame; only the position is eased.
		this.camera_manager.CurrentDistance = target_dist;
		this.target_position = this.m_SelectedChunk.GetCameraTargetTransform().position;
		this.target_position = this.camera_manager.ClampTargetForGamePlane(this.target_position, this.game_plane, gameplayCameraProperties.m_ClampMin, gameplayCameraProperties.m_ClampMax, false);
		float smoothingZ = TSMath.MakeFrameRateIndependent(this.map_camera_zoom_alpha, false);
		this.camera_manager.BasePosition = ((!this.update_immediately) ? Vector3.Lerp(this.camera_manager.BasePosition, this.target_position, smoothingZ) : this.target_position);
		base.transform.rotation = Quaternion.identity;
		// update_immediately is one-shot and is cleared after a single snap.
		this.update_immediately = false;
	}

	public void NotifyMapChunkSelected(WorldMapChunk chunk)
	{
		if (chunk != null)
		{
			this.m_SelectedChunk = chunk;
		}
		else
		{
			this.m_SelectedChunk = null;
		}
	}

	public void NotifyMapButtonSelected(WorldMapButton button)
	{
		// Only target_position changes here; the selected chunk stays as it was.
		this.target_position = button.gameObject.transform.position;
	}

	public void LookAtTransform(Transform T)
	{
		this.target_position = T.position;
	}
}
