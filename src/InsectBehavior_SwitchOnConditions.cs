/*
 * Enables one of four behaviors when this behavior starts, chosen from the time of day and weather
 * held by the GameConditions component on the engine singleton. A combination other than the four
 * day/night and clear/rainy pairs enables none.
 */
using UnityEngine;

public class InsectBehavior_SwitchOnConditions : InsectBehavior
{
	public AbstractBehavior Behavior_ClearDay;
	public AbstractBehavior Behavior_RainyDay;
	public AbstractBehavior Behavior_ClearNight;
	public AbstractBehavior Behavior_RainyNight;
	
	
	
	public override void Init()
	{
		base.Init();
		
		
		// Conditions are read only here in Init, so a later change of time or weather switches
		// nothing in this class.
		GameConditions gc = GameEngine.Singleton.GetComponent<GameConditions>();
		
		// Check for each Level Phase and enable the corresponding behavior.
		if (gc.CurrentTime == Condition_Time.DAY && gc.CurrentWeather == Condition_Weather.CLEAR)
		{
			Behavior_ClearDay.enabled = true;
		}
		else if (gc.CurrentTime == Condition_Time.DAY && gc.CurrentWeather == Condition_Weather.RAINY)
		{
			Behavior_RainyDay.enabled = true;
		}
		else if (gc.CurrentTime == Condition_Time.NIGHT && gc.CurrentWeather == Condition_Weather.CLEAR)
		{
			Behavior_ClearNight.enabled = true;
		}
		else if (gc.CurrentTime == Condition_Time.NIGHT && gc.CurrentWeather == Condition_Weather.RAINY)
		{
			Behavior_RainyNight.enabled = true;
		}
	}
	
}
