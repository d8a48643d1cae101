using UnityEngine;

[System.Serializable]
public class Range
{
    public float min;
    public float max;
    public Range(float minimum, float maximum) { min = minimum; max = maximum; }
}

/// <summary>
/// Spawns a particle system as a child and scales its emission by the object's area.
/// </summary>
public class SlipperySurfaceEffect : MonoBehaviour 
{
    public ParticleSystem m_BaseParticlePrefab;
    
    private ParticleSystem m_ParticleInstance;
    
	// Use this for initialization
	void Awake() 
    {
        m_ParticleInstance = (ParticleSystem)Instantiate(m_BaseParticlePrefab, transform.position, transform.rotation);
        m_ParticleInstance.transform.parent = transform;
        // Reset after parenting so the particles are not scaled by this object.
        m_ParticleInstance.transform.localScale = Vector3.one;
        
        // Scale on the particle emission based on how large the hull size is of the object
        float multScale = transform.lossyScale.x * transform.lossyScale.y;
        m_ParticleInstance.emissionRate *= multScale;
	}
	
    void OnDrawGizmosSelected()
    {
        // Exit if we're not drawing in a camera that we want to see
        if ((Camera.current.cullingMask & (1 << gameObject.layer)) == 0)
            return;

        // The gizmo follows the object's scale, so the 100×1 box matches its footprint.
        Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);

        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(Vector3.zero, new Vector3(100, 1, 1));

        Gizmos.color = Color.black;
        Gizmos.DrawCube(Vector3.zero, new Vector3(100, 1, 1));
    }
}
