/*
 * Overwrites a game plane's camera clamp bounds and indoor flag with this object's
 * CameraProperties. It runs when a collider whose parent is tagged Spider enters the trigger, or
 * on enable when bOverrideOnEnabled is set. It also deactivates the listed sneak regions and can
 * be limited to a single run.
 */
using UnityEngine;

[AddComponentMenu("Camera/Override Plane Clamp Boundaries")]
public class CameraOverridePlaneBounds : MonoBehaviour 
{
	public GamePlane plane_to_override;
	public CameraProperties m_CameraPropertiesToSet;
	public CameraProperties[] m_SneakRegionsToDeactivateOnOverride;
    public bool bOverrideOnEnabled = false;
    public bool bOnlyOverrideOnce = false;
    private bool bOverriddenAlready = false;

	void OnTriggerEnter(Collider other) 
	{
		// Only colliders on a child of an object tagged Spider trigger the override.
		if (other.transform.parent != null && other.transform.parent.tag == "Spider")
		{
            OverridePlaneBounds();
		}
	}

    void OnEnable()
    {
        if (bOverrideOnEnabled == true)
        {
            OverridePlaneBounds();
        }
    }

    /// <summary>
    /// Falls back to this object's own CameraProperties when none is assigned. Without a plane it
    /// does nothing and does not count as a run, so bOnlyOverrideOnce takes effect only after a
    /// real override.
    /// </summary>
    public void OverridePlaneBounds()
    {
        if (bOverriddenAlready == true)
            return;

        if (plane_to_override != null)
        {
            if (m_CameraPropertiesToSet == null)
            {
                m_CameraPropertiesToSet = GetComponent<CameraProperties>();
            }
            CameraProperties props = plane_to_override.GetComponent<CameraProperties>();
            CameraProperties this_props = m_CameraPropertiesToSet;
            // Writes into the plane's shared component, so every reader of that plane sees the new
            // bounds.
            props.m_ClampMin = this_props.m_ClampMin;
            props.m_ClampMax = this_props.m_ClampMax;
            props.m_Indoor = this_props.m_Indoor;
            foreach (CameraProperties XCam in m_SneakRegionsToDeactivateOnOverride)
            {
                XCam.gameObject.SetActive(false);
            }

            if (bOnlyOverrideOnce == true)
            {
                bOverriddenAlready = true;
            }
        }
    }
}
