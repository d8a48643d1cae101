/*
 * Copies the ambientLight color into the scene's global ambient light: in play mode at Start, and
 * on each later enable in edit mode as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SetAmbientLightScript : MonoBehaviour
{
    public Color ambientLight;
    private Color lastLightColor;
    private bool m_SetInitialValue = false;
    
    public void UpdateAmbientLight()
    {
        RenderSettings.ambientLight = ambientLight;
    }
    
    private void Start()
    {
        lastLightColor = ambientLight;
        if(Application.isPlaying)
        {
            UpdateAmbientLight();
        }
        m_SetInitialValue = true;
    }
    
    private void OnEnable()
    {
        // The flag skips the first OnEnable, which runs before Start.
        if(m_SetInitialValue)
        {
            UpdateAmbientLight();
        }
    }
}
