/*
 * On enable, shows the weather object and hides the time object when
 * worldMapManager.isMachineConfirmWeather is true, and does the reverse otherwise.
 */
using UnityEngine;

public class ConfrimUseMachineSwitch : MonoBehaviour 
{
	public WorldMapManager worldMapManager;
	public GameObject timeObject;
	public GameObject weatherObject;
	void OnEnable() 
	{
		if(worldMapManager.isMachineConfirmWeather) 
		{
			timeObject.SetActive(false);
			weatherObject.SetActive(true);
		}
		else 
		{
			timeObject.SetActive(true);
			weatherObject.SetActive(false);
		}
	}
}
