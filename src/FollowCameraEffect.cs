using UnityEngine;

/// <summary>
/// FollowCameraEffect
/// this script is used to drive an effect to stay exactly where the main camera is ie. moving, rotating, with the main camera
/// </summary>
public class FollowCameraEffect : MonoBehaviour {
	private Camera mainCamera;

	// Use this for initialization
	void Awake () {
		mainCamera = Camera.main;
	}
	
	// Since the camera is controlled in LateUpdate, get this effect's position in LateUpdate.
	// this prevents the particle effect from lagging the camera on movement.
	void LateUpdate () {
		// Only position is copied. Rotation is not followed.
		transform.position = mainCamera.transform.position;
	}
}
