/*
 * Turns each serialized texture set into a LightmapData array once in Awake, and SetLightmap swaps
 * the scene's active lightmaps to one of those arrays by index.
 */
using UnityEngine;

[System.Serializable]
public class LightmapTextures {
	public Texture2D[] textures_far;
	public Texture2D[] textures_near;
}

public class ChangeLightmap : MonoBehaviour {
	public LightmapTextures[] m_Lightmaps;
	private LightmapData[][] m_LightmapData;

	void Awake() {
		m_LightmapData = new LightmapData[m_Lightmaps.Length][];
		for(int i=0; i<m_Lightmaps.Length; i++) {
			LightmapData[] data = new LightmapData[m_Lightmaps[i].textures_far.Length];
			for(int j=0; j<data.Length; j++) {
				data[j] = new LightmapData();
				data[j].lightmapFar = m_Lightmaps[i].textures_far[j];
				// Near textures are optional per slot: slots past the end of textures_near keep no
				// near map, and the far array alone sets the length.
				if(j<m_Lightmaps[i].textures_near.Length) data[j].lightmapNear = m_Lightmaps[i].textures_near[j];
			}
			m_LightmapData[i] = data;
		}
	}

	public void SetLightmap(int lightmap) {
		LightmapSettings.lightmaps = m_LightmapData[lightmap];
	}
}
