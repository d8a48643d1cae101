/*
 * On Awake, enables the one assigned behavior that matches the game's current time of day and
 * weather; any other combination enables none.
 */
using UnityEngine;

public class SwitchDefaultBehaviorOnConditions : MonoBehaviour
{
    public AbstractBehavior Behavior_ClearDay;
    public AbstractBehavior Behavior_RainyDay;
    public AbstractBehavior Behavior_ClearNight;
    public AbstractBehavior Behavior_RainyNight;

    void Awake()
    {
        // Conditions are read once here, so later changes to time or weather do not switch the
        // behavior. Behaviors that are not chosen are not disabled and keep their own enabled
        // state.
        GameConditions gameConds = GameEngine.Singleton.GetComponent<GameConditions>();
        if (gameConds.CurrentTime == Condition_Time.DAY && gameConds.CurrentWeather == Condition_Weather.CLEAR)
        {
            Behavior_ClearDay.enabled = true;
        }
        else if (gameConds.CurrentTime == Condition_Time.DAY && gameConds.CurrentWeather == Condition_Weather.RAINY)
        {
            Behavior_RainyDay.enabled = true;
        }
        else if (gameConds.CurrentTime == Condition_Time.NIGHT && gameConds.CurrentWeather == Condition_Weather.CLEAR)
        {
            Behavior_ClearNight.enabled = true;
        }
        else if (gameConds.CurrentTime == Condition_Time.NIGHT && gameConds.CurrentWeather == Condition_Weather.RAINY)
        {
            Behavior_RainyNight.enabled = true;
        }
    }
}
