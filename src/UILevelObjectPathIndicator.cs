using UnityEngine;

/// <summary>
/// While objectToFind is off screen, shows arrow at the screen edge, pointing the way to it.
/// </summary>
public class UILevelObjectPathIndicator : MonoBehaviour
{
	public GameObject objectToFind;
	public GameObject arrow;			// points along +x when not rotated
	public float edge_margin = 0.08f;	// kept from the screen edge, as a fraction of the screen

	private tk2dCamera ui_camera;

	void Start()
	{
		ui_camera = GameObject.FindGameObjectWithTag("tk2dCamera").GetComponent<tk2dCamera>();
	}

	void LateUpdate()
	{
		if (objectToFind == null)
		{
			arrow.SetActive(false);
			return;
		}

		Vector3 viewport_pos = Camera.main.WorldToViewportPoint(objectToFind.transform.position);
		bool on_screen = viewport_pos.z > 0.0f && viewport_pos.x >= 0.0f && viewport_pos.x <= 1.0f && viewport_pos.y >= 0.0f && viewport_pos.y <= 1.0f;
		arrow.SetActive(!on_screen);
		if (on_screen)
			return;

		// behind the camera the projection is mirrored
		Vector2 dir = new Vector2(viewport_pos.x - 0.5f, viewport_pos.y - 0.5f);
		if (viewport_pos.z < 0.0f)
			dir = -dir;

		// push the direction out to the margin box around the screen centre
		float half_extent = 0.5f - edge_margin;
		float scale = half_extent / Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y));
		Vector2 edge_viewport = new Vector2(0.5f, 0.5f) + dir * scale;

		Vector2 edge_pos = ui_camera.ScreenToCameraSpace(new Vector2(edge_viewport.x * Screen.width, edge_viewport.y * Screen.height));
		arrow.transform.position = new Vector3(edge_pos.x, edge_pos.y, arrow.transform.position.z);
		arrow.transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(dir.y * Screen.height, dir.x * Screen.width) * Mathf.Rad2Deg);
	}
}
