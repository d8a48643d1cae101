using UnityEngine;

/// <summary>
/// Keeps a HUD element over a world object, offset_distance out from it along offset_direction.
/// </summary>
public class UIPositionWithObject : MonoBehaviour
{
	public GameObject position_with_object;
	public Vector2 offset_direction = Vector2.up;
	public float offset_distance;
	public bool select_random_cardinal_direction = true;

	private static readonly Vector2[] kCardinalDirections = { Vector2.up, Vector2.down, Vector2.left, Vector2.right };
	private tk2dCamera ui_camera;

	void OnEnable()
	{
		ui_camera = GameObject.FindGameObjectWithTag("tk2dCamera").GetComponent<tk2dCamera>();

		if (select_random_cardinal_direction)
			offset_direction = kCardinalDirections[Random.Range(0, kCardinalDirections.Length)];

		UpdatePosition();
	}

	void LateUpdate()
	{
		UpdatePosition();
	}

	private void UpdatePosition()
	{
		// the object may be destroyed while the element is still showing: keep the last position
		if (position_with_object == null)
			return;

		Vector2 pos = ui_camera.WorldToCameraSpace(position_with_object.transform.position) + offset_direction * offset_distance;
		transform.position = new Vector3(pos.x, pos.y, transform.position.z);
	}
}
