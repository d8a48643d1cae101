/*
 * Switches a set of objects on when the game's current time and weather are both allowed by four
 * flags, and optionally off when either is not. Start applies this once and records the time and
 * weather. Update reapplies it only when HaveConditionsChanged sees a difference from that record,
 * and that method also refreshes the record. Each method reads the GameConditions component on
 * GameEngine.Singleton afresh.
 */
using UnityEngine;

public class ActivateByCurrentConditionsRunTime:MonoBehaviour
{

	public GameObject[] toActivate;
	/// <summary>
	/// When false, a mismatch leaves the objects in whatever state they already have.
	/// </summary>
	public bool deactiveIfConditionsDontMatch;
	private Condition_Time lastKnownTime;
	private Condition_Weather lastKnownWeather;

	//allowed Conditions
	public bool Rainy_doAction=true;
	public bool Clear_doAction=true;
	public bool Day_doAction=true;
	public bool Night_doAction=true;

	private void Start()
	{
		if (DoCurrentConditionsMatch())
		{
			foreach (GameObject go in toActivate)
			{
				go.SetActive(true);
			}
		}
		else if (deactiveIfConditionsDontMatch)
		{
			foreach (GameObject go in toActivate)
			{
				go.SetActive(false);
			}
		}

		// Recording after the first apply means Update does nothing until time or weather next
		// changes.
		lastKnownTime = GameEngine.Singleton.GetComponent<GameConditions>().CurrentTime;
		lastKnownWeather = GameEngine.Singleton.GetComponent<GameConditions>().CurrentWeather;
	}

	private void Update()
	{
		if (!HaveConditionsChanged())
			return;

		if (DoCurrentConditionsMatch())
		{
			foreach (GameObject go in toActivate)
			{
				go.SetActive(true);
			}
		}
		else if (deactiveIfConditionsDontMatch)
		{
			foreach (GameObject go in toActivate)
			{
				go.SetActive(false);
			}
		}
	}

	private bool HaveConditionsChanged()
	{
		Condition_Time currentTime = GameEngine.Singleton.GetComponent<GameConditions>().CurrentTime;
		Condition_Weather currentWeather = GameEngine.Singleton.GetComponent<GameConditions>().CurrentWeather;

		if (lastKnownTime != currentTime || lastKnownWeather != currentWeather)
		{
			// The record is refreshed here, so each change triggers exactly one reapply.
			lastKnownTime = currentTime;
			lastKnownWeather = currentWeather;
			return true;
		}
		return false;
	}

	private bool DoCurrentConditionsMatch()
	{
		Condition_Time currentTime = GameEngine.Singleton.GetComponent<GameConditions>().CurrentTime;
		Condition_Weather currentWeather = GameEngine.Singleton.GetComponent<GameConditions>().CurrentWeather;

		// A false flag vetoes its condition. For example, with Night_doAction false at NIGHT the
		// result is false whatever the weather. Any time or weather value not checked below
		// passes.
		if (!Day_doAction && currentTime == Condition_Time.DAY)
			return false;

		if (!Night_doAction && currentTime == Condition_Time.NIGHT)
			return false;

		if (!Rainy_doAction && currentWeather == Condition_Weather.RAINY)
			return false;

		if (!Clear_doAction && currentWeather == Condition_Weather.CLEAR)
			return false;

		return true;
	}
}
