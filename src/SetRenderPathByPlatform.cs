/*
 * Chooses this object's camera rendering path in Awake. Debug builds map DEBUG_RENDER_QUALITY Low,
 * Medium and High to vertex-lit, forward and deferred lighting. Other values and release builds
 * use GetRenderPathQuality.
 */
using UnityEngine;

public class SetRenderPathByPlatform : MonoBehaviour 
{
    public PlatformQuality DEBUG_RENDER_QUALITY;
	// Use this for initialization
	void Awake () 
    {
        // Super debugging
        if (Debug.isDebugBuild)
        {
            switch (DEBUG_RENDER_QUALITY)
            {
                case PlatformQuality.Low:
                    GetComponent<Camera>().renderingPath = RenderingPath.VertexLit;
                    break;
                case PlatformQuality.Medium:
                    GetComponent<Camera>().renderingPath = RenderingPath.Forward;
                    break;
                case PlatformQuality.High:
                    GetComponent<Camera>().renderingPath = RenderingPath.DeferredLighting;
                    break;
                default:
                    GetComponent<Camera>().renderingPath = GetRenderPathQuality();
                    break;
            }
        }
        else
        {
            GetComponent<Camera>().renderingPath = GetRenderPathQuality();
        }
	}
    
    public RenderingPath GetRenderPathQuality()
    {
            // Returns a constant, so release builds and unmatched debug values both get
            // vertex-lit.
            return RenderingPath.VertexLit;
	}
}
