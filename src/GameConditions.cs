using UnityEngine;

/// <summary>
/// The current real-world conditions the levels are played in: time of day and weather. Starts as a
/// clear day until TSLocationService works out the real ones.
/// </summary>
public class GameConditions : MonoBehaviour
{
    private Condition_Weather m_CurrentWeather = Condition_Weather.CLEAR;
    private Condition_Time m_CurrentTime = Condition_Time.DAY;

    public Condition_Weather CurrentWeather
    {
        get { return m_CurrentWeather; }
        set { m_CurrentWeather = value; }
    }

    public Condition_Time CurrentTime
    {
        get { return m_CurrentTime; }
        set { m_CurrentTime = value; }
    }

    public int ConditionIDIndex
    {
        get { return GetIDFromConditions(m_CurrentWeather, m_CurrentTime); }
    }

    /// <summary>
    /// 0 clear day, 1 clear night, 2 rainy day, 3 rainy night.
    /// </summary>
    public static int GetIDFromConditions(Condition_Weather weather, Condition_Time time)
    {
        int id = (weather == Condition_Weather.RAINY) ? 2 : 0;
        if (time == Condition_Time.NIGHT)
            id += 1;

        return id;
    }

    /// <summary>
    /// The reverse of GetIDFromConditions; an unknown index (-1 for an unknown leaderboard entry)
    /// gives a clear day.
    /// </summary>
    public static void GetConditionsFromIDIndex(int index, out Condition_Weather weather, out Condition_Time time)
    {
        weather = (index == 2 || index == 3) ? Condition_Weather.RAINY : Condition_Weather.CLEAR;
        time = (index == 1 || index == 3) ? Condition_Time.NIGHT : Condition_Time.DAY;
    }
}
