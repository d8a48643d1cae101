using UnityEngine;

/// <summary>
/// HUD letterbox for cinematics: slides a bar in at the top and the bottom of the UI camera's view so
/// the open band between them has target_aspect_ratio. Dismiss slides them out and deactivates it.
/// </summary>
public class Letterbox : MonoBehaviour
{
    public tk2dSprite top_bar;
    public tk2dSprite bottom_bar;

    public float target_aspect_ratio = 2.35f;
    // World units the camera's clamp box grows by while the bars are shown.
    public float bar_height = 100f;
    public float slide_time = 0.5f;

    [HideInInspector]
    public bool bDismissed;

    private tk2dCamera ui_camera;
    private SmoothInterpolator1D slide_interp = new SmoothInterpolator1D();

    private void OnEnable()
    {
        bDismissed = false;
        slide_interp.Setup(0f, 1f, slide_time, INTERP.Deceleration);
        PlaceBars();
    }

    // Sent by HUDManager.HideLetterbox.
    private void Dismiss()
    {
        bDismissed = true;
        slide_interp.Setup(slide_interp.GetValue(), 0f, slide_time, INTERP.SmoothStep);
    }

    private void Update()
    {
        bool bDone = slide_interp.Interpolate(tk2dUITime.deltaTime);
        PlaceBars();
        if (bDismissed && bDone)
        {
            gameObject.SetActive(false);
        }
    }

    private void PlaceBars()
    {
        if (ui_camera == null)
        {
            ui_camera = GameObject.FindGameObjectWithTag("tk2dCamera").GetComponent<tk2dCamera>();
        }
        Rect view = ui_camera.ScreenExtents;
        // Each bar covers half of the height the target aspect leaves over; it slides in from
        // beyond the screen edge.
        float height = Mathf.Max(0f, view.height - view.width / target_aspect_ratio) * 0.5f;
        float shown = height * slide_interp.GetValue();
        top_bar.scale = new Vector3(view.width, height, 1f);
        top_bar.transform.position = new Vector3(view.center.x, view.yMax + height * 0.5f - shown, top_bar.transform.position.z);
        bottom_bar.scale = new Vector3(view.width, height, 1f);
        bottom_bar.transform.position = new Vector3(view.center.x, view.yMin - height * 0.5f + shown, bottom_bar.transform.position.z);
    }
}
