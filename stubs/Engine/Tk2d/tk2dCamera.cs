// Stand-in for 2D Toolkit's tk2dCamera (outside code), the UI camera, through the Camera on its object (which
// should be orthographic, as a tk2d camera is). Its camera space is the x/y plane this camera looks at, in world
// units: a screen pixel maps to the world x/y under it (a tk2d UI camera sits at the origin, so UI objects are
// placed at these coordinates). ZoomFactor is kept as data.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
    public float ZoomFactor { get; set; } = 1f;

    Camera ScreenCamera
    {
        get { return GetComponent<Camera>(); }
    }

    // The visible area in camera space.
    public Rect ScreenExtents
    {
        get
        {
            Rect pixels = ScreenCamera.pixelRect;
            Vector2 min = ScreenToCameraSpace(new Vector2(pixels.xMin, pixels.yMin));
            Vector2 max = ScreenToCameraSpace(new Vector2(pixels.xMax, pixels.yMax));
            return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
        }
    }

    public Vector2 ScreenToCameraSpace(Vector2 screenPosition)
    {
        Camera cam = ScreenCamera;
        Vector3 world = cam.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, cam.nearClipPlane));
        return new Vector2(world.x, world.y);
    }

    // Where a point of the game world shows on screen, in camera space: the world is seen through the main camera
    // (this one when it is the main camera).
    public Vector2 WorldToCameraSpace(Vector3 worldPosition)
    {
        Camera world = Camera.main != null ? Camera.main : ScreenCamera;
        Vector3 screen = world.WorldToScreenPoint(worldPosition);
        return ScreenToCameraSpace(new Vector2(screen.x, screen.y));
    }
}
