/*
 * Shows a single insect up close. OnEnable starts an interpolation from the current camera
 * distance to a zoom distance chosen by screen size. SetSelectedInsectItem makes the picked item
 * the library's current insect and starts a pan from the camera's current base position to the
 * item. LateUpdate advances both interpolators in tk2d UI time and writes the results to the
 * camera manager. On disable, the selected item's transform is handed to the browser behavior on
 * the same GameObject, so the wider view resumes at that insect.
 */
using UnityEngine;

public class CameraBehavior_InsectBrowserZoomedIn : CameraBehavior
{
	// Declarations
	public GamePlane game_plane;

	public tk2dUIItem selected_ui_item;

	public tk2dTextMesh insect_info_text;	// the picked insect's numbers: {I_EATCOUNT}, {I_SILK}, {I_SCORE}

	public Vector3 look_offset = Vector3.zero;

	/// <summary>
	/// Zoom distances are in meters and are scaled by MetersToWorldSpace in OnEnable.
	/// </summary>
	public float ZoomDistance_SmallScreen = 5f;

	public float ZoomDistance_MediumScreen = 5f;

	public float ZoomDistance_BigScreen = 5f;

	private SmoothInterpolator1D distance_interp = new SmoothInterpolator1D();

	private SmoothInterpolator2D target_pos_interp = new SmoothInterpolator2D();

	public float interp_time = 0.5f;

	public INTERP interp_type = INTERP.SmoothStep;
	
	public override void OnEnable()
	{
		base.OnEnable();
		float meters_scale = GameEngine.Singleton.MetersToWorldSpace;
		float target_distance = this.GetZoomDistance() * meters_scale;
		this.distance_interp.Setup(this.camera_manager.CurrentDistance, target_distance, this.interp_time, this.interp_type, 0f);
	}

	/// <summary>
	/// An entry at or below 0.0001 falls back to 5, so a MEDIUM screen with
	/// ZoomDistance_MediumScreen set to 0 zooms to 5; an unlisted category also gets 5.
	/// </summary>
	private float GetZoomDistance()
	{
		ScreenSizeCategory screen_size = CameraProperties.GetScreenSizeCategory();
		switch (screen_size)
		{
		case ScreenSizeCategory.SMALL:
			if (this.ZoomDistance_SmallScreen > 0.0001f)
			{
				return this.ZoomDistance_SmallScreen;
			}
			break;
		case ScreenSizeCategory.MEDIUM:
			if (this.ZoomDistance_MediumScreen > 0.0001f)
			{
				return this.ZoomDistance_MediumScreen;
			}
			break;
		case ScreenSizeCategory.BIG:
			if (this.ZoomDistance_BigScreen > 0.0001f)
			{
				return this.ZoomDistance_BigScreen;
			}
			break;
		}
		return 5f;
	}

	private void OnDisable()
	{
		// During app shutdown the hand-off to the browser behavior is skipped.
		if (GameEngine.s_bAppShuttingDown)
		{
			return;
		}
		// This needs a CameraBehavior_InsectBrowser on the same GameObject and a selected item
		// already set by SetSelectedInsectItem.
		CameraBehavior_InsectBrowser insect_browser = base.gameObject.GetComponent<CameraBehavior_InsectBrowser>();
		insect_browser.initial_transform = this.selected_ui_item.transform;
	}

	private new void LateUpdate()
	{
		this.distance_interp.Interpolate(tk2dUITime.deltaTime);
		this.camera_manager.CurrentDistance = this.distance_interp.GetValue();
		this.target_pos_interp.Interpolate(tk2dUITime.deltaTime);
		Vector2 pos2 = this.target_pos_interp.GetValue();
		Vector3 pos3 = this.camera_manager.AdjustTargetForCurrentDistance(pos2, this.game_plane);
		this.camera_manager.BasePosition = pos3;
        transform.rotation = Quaternion.identity;
	}

	public void SetSelectedInsectItem(tk2dUIItem item)
	{
		this.selected_ui_item = item;
		// An entry's label key is its insect's id, which becomes the library's current insect.
		InsectLibrary.Singleton.current_insect_id = item.GetComponent<tk2dTextMesh>().textKey;
		this.insect_info_text.textKey = "INSECT_BROWSER_INFO";
		Vector2 old_pos = new Vector2(this.camera_manager.BasePosition.x, this.camera_manager.BasePosition.y);
		// The Vector3 sum is converted to a Vector2, so z is dropped.
		Vector2 new_pos = item.transform.position + this.look_offset;
		// The pan starts from the current base position, so choosing a new insect mid-pan
		// continues smoothly from where the camera is.
		this.target_pos_interp.Setup(old_pos, new_pos, this.interp_time, this.interp_type, 0f);
	}
}
