/*
 * Holds a camera path's waypoints, orientation transform and interpolation settings, with no
 * logic.
 */
using UnityEngine;

[AddComponentMenu("Camera/Camera Path")]
public class CameraPath : MonoBehaviour {

	public Transform[] path;
	public Transform orientation;
	public float interpolation_time = 1.0f;
	public float rotation_alpha = 3.0f;
}
