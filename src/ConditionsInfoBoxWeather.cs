/*
 * On enable, picks a localization key from the current weather and time and sets it on this
 * object's tk2dTextMesh in all upper case.
 */
using UnityEngine;

public class ConditionsInfoBoxWeather : MonoBehaviour 
{
	void OnEnable()
	{
		Condition_Weather currentWeather = GameEngine.Singleton.GetComponent<GameConditions>().CurrentWeather;
		Condition_Time currentTime = GameEngine.Singleton.GetComponent<GameConditions>().CurrentTime;
		string textKey = "";
		if (currentWeather == Condition_Weather.CLEAR) 
		{
			if(currentTime == Condition_Time.DAY)
				textKey = "HUD_WEATHER_CLEAR_DAY";
			else
				textKey = "HUD_WEATHER_CLEAR_NIGHT";
		}
		else 
		{
			// Any weather other than CLEAR uses the rain keys, and any time other than DAY uses
			// the night key. For example, RAINY at NIGHT gives HUD_WEATHER_RAIN_NIGHT.
			if(currentTime == Condition_Time.DAY)
				textKey = "HUD_WEATHER_RAIN_DAY";
			else
				textKey = "HUD_WEATHER_RAIN_NIGHT";
		}
		tk2dTextMesh mesh = this.gameObject.GetComponent<tk2dTextMesh>();
		mesh.capsStyle = CapsStyle.AllUpperCase;
		mesh.textKey = textKey;
	}
}
