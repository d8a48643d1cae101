/*
 * Picks one of four lightmap sets from the current weather and time of day and applies it to the
 * scene. UpdateLightmaps turns the four texture sets into LightmapData arrays in Start, and
 * rebuilds them before each apply in the editor. Start then reads GameConditions from the object
 * tagged GameEngine and applies the matching set; without that object the scene keeps its
 * lightmaps.
 */
using UnityEngine;

public class ConditionalLightmaps : MonoBehaviour {
	public LightmapTextures DAY_CLEAR;
	public LightmapTextures DAY_RAINY;
	public LightmapTextures NIGHT_CLEAR;
	public LightmapTextures NIGHT_RAINY;
	private LightmapTextures[] m_Lightmaps;
	private LightmapData[][] m_LightmapData;

	void Start() {
		UpdateLightmaps();

		GameObject gameEngine = GameObject.FindGameObjectWithTag("GameEngine");
		if(gameEngine == null) return;

		Condition_Weather currWeather = gameEngine.GetComponent<GameConditions>().CurrentWeather;
		Condition_Time currTime = gameEngine.GetComponent<GameConditions>().CurrentTime;
		SetLightmap(currWeather, currTime);
	}

	private void UpdateLightmaps() {
		// This order fixes indices 0 to 3, which the public SetLightmap maps each weather and time
		// pair to.
		m_Lightmaps = new LightmapTextures[] { DAY_CLEAR, DAY_RAINY, NIGHT_CLEAR, NIGHT_RAINY };
		m_LightmapData = new LightmapData[m_Lightmaps.Length][];
		for(int i=0; i<m_Lightmaps.Length; i++) {
			LightmapData[] data = new LightmapData[m_Lightmaps[i].textures_far.Length];
			for(int j=0; j<data.Length; j++) {
				data[j] = new LightmapData();
				data[j].lightmapFar = m_Lightmaps[i].textures_far[j];
				if(j<m_Lightmaps[i].textures_near.Length) data[j].lightmapNear = m_Lightmaps[i].textures_near[j];
			}
			m_LightmapData[i] = data;
		}
	}

	public void SetLightmap(Condition_Weather weather, Condition_Time time) {		
		if((time == Condition_Time.DAY) && (weather == Condition_Weather.CLEAR)) 
			SetLightmap(0);
		else if((time == Condition_Time.DAY) && (weather == Condition_Weather.RAINY))
		    SetLightmap(1);
		else if((time == Condition_Time.NIGHT) && (weather == Condition_Weather.CLEAR))
		    SetLightmap(2);
		else if((time == Condition_Time.NIGHT) && (weather == Condition_Weather.RAINY))
		    SetLightmap(3);
		else {
			// Any other pair leaves the scene's current lightmaps in place.
			Debug.LogWarning("Game conditions not set properly for lightmap conditions!");
		}
	}

	private void SetLightmap(int lightmap) {
		// In the editor the arrays are rebuilt on every call, so inspector edits to the texture
		// sets take effect; in a build they are built once.
		if(m_LightmapData == null || Application.isEditor)
			UpdateLightmaps();
		LightmapSettings.lightmaps = m_LightmapData[lightmap];
	}
}
