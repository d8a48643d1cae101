using UnityEngine;
using System;

/// <summary>
/// Works out the real-world conditions: where the player is (the device location while location
/// services are on, else the default location), whether the sun is up there, the moon phase and the
/// weather, and puts time and weather into the engine's GameConditions. Each save slot keeps its
/// conditions, which an active paradox machine holds in place of the real ones.
/// </summary>
public class TSLocationService : MonoBehaviour
{
    private const string kConditionsKey = "LOCATION_SERVICE_CONDITIONS_ID";

    private static TSLocationService s_pSingleton = null;
    public static TSLocationService Singleton { get { return s_pSingleton; } }

    // Names of the default location; its coordinates are the Blackbird point (TSLocation.Create).
    public string default_city = "Blackbird Estate";
    public string default_state = string.Empty;
    public string default_country = string.Empty;

    private TSLocation m_CurrentLocation;
    private Condition_MoonPhase m_CurrentMoonPhase;

    public TSLocation CurrentLocation { get { return m_CurrentLocation; } }

    void Awake()
    {
        if (s_pSingleton != null)
        {
            return;
        }
        s_pSingleton = this;

        ReadLocation();
    }

    void Start()
    {
        NotifySessionChanged();
    }

    /// <summary>
    /// Reads the location again, then works out time, moon and weather for it.
    /// </summary>
    public void RefreshConditionData()
    {
        ReadLocation();
        InitTimeAndMoon_RespectTimeMachine(true);

        // The weather device holds the weather just as the time machine holds the time.
        if (!SaveManager.Singleton.CurrentSession.WeatherDeviceActive)
        {
            TSWeather weather = TSWeather.GetDefaultWeather();
            GetGameConditions().CurrentWeather = weather.Rain ? Condition_Weather.RAINY : Condition_Weather.CLEAR;
        }
    }

    /// <summary>
    /// Day while the sun is up at the current location, night otherwise. With bRespectTimeMachine,
    /// a session whose time machine is active keeps its time of day.
    /// </summary>
    public void InitTimeAndMoon_RespectTimeMachine(bool bRespectTimeMachine)
    {
        DateTime now = GameEngine.GetCurrentDateAndTime();
        m_CurrentMoonPhase = DateTimeToMoonPhase(now);

        if (bRespectTimeMachine && SaveManager.Singleton.CurrentSession.TimeMachineActive)
        {
            return;
        }

        DateTime sunrise;
        DateTime sunset;
        GetSunriseAndSunset(now, m_CurrentLocation.Latitude, m_CurrentLocation.Longitude, out sunrise, out sunset);

        GetGameConditions().CurrentTime = (now >= sunrise && now < sunset) ? Condition_Time.DAY : Condition_Time.NIGHT;
    }

    /// <summary>
    /// Stores the conditions of the current save slot.
    /// </summary>
    public void Save()
    {
        PreviewLabs.PlayerPrefs.SetInt(SaveManager.Singleton.CurrentSession.SessionPrefix + kConditionsKey, GetGameConditions().ConditionIDIndex);
    }

    /// <summary>
    /// Called once the save slot has changed: takes that slot's stored conditions, then refreshes
    /// them from the real world unless its paradox machine holds them.
    /// </summary>
    public void NotifySessionChanged()
    {
        int condition_id = PreviewLabs.PlayerPrefs.GetInt(SaveManager.Singleton.CurrentSession.SessionPrefix + kConditionsKey, -1);
        if (condition_id >= 0)
        {
            Condition_Weather weather;
            Condition_Time time;
            GameConditions.GetConditionsFromIDIndex(condition_id, out weather, out time);

            GameConditions game_conditions = GetGameConditions();
            game_conditions.CurrentWeather = weather;
            game_conditions.CurrentTime = time;
        }

        RefreshConditionData();
    }

    public string DebugPrint()
    {
        GameConditions game_conditions = GetGameConditions();

        return "TSLocationService: " + m_CurrentLocation
            + " default=" + m_CurrentLocation.UsingDefaultLocation
            + " time=" + game_conditions.CurrentTime
            + " weather=" + game_conditions.CurrentWeather
            + " moon=" + m_CurrentMoonPhase + "\n";
    }

    /// <summary>
    /// One of eight phases of the synodic month, counted from the new moon.
    /// </summary>
    public static Condition_MoonPhase DateTimeToMoonPhase(DateTime time)
    {
        const double kSynodicMonth = 29.530588853;
        // A new moon: 6 January 2000, 18:14 UTC.
        DateTime known_new_moon = new DateTime(2000, 1, 6, 18, 14, 0, DateTimeKind.Utc);

        double age = (time.ToUniversalTime() - known_new_moon).TotalDays % kSynodicMonth;
        if (age < 0.0)
        {
            age += kSynodicMonth;
        }

        // Each phase is centred on its point of the cycle, so the new moon spans the last and the
        // first sixteenth.
        int phase = (int)Math.Floor(age / kSynodicMonth * 8.0 + 0.5) % 8;
        return (Condition_MoonPhase)phase;
    }

    private void ReadLocation()
    {
        m_CurrentLocation = TSLocation.Create();

        if (Settings.Singleton.AreLocationServicesEnabled() && Input.location.status == LocationServiceStatus.Running)
        {
            // Only the coordinates are known; no place names are looked up.
            m_CurrentLocation.Latitude = Input.location.lastData.latitude;
            m_CurrentLocation.Longitude = Input.location.lastData.longitude;
            m_CurrentLocation.City = string.Empty;
            m_CurrentLocation.State = string.Empty;
            m_CurrentLocation.Country = string.Empty;
            m_CurrentLocation.HasMadeSuccessfulQuery = true;
        }
        else
        {
            m_CurrentLocation.City = default_city;
            m_CurrentLocation.State = default_state;
            m_CurrentLocation.Country = default_country;
            m_CurrentLocation.UsingDefaultLocation = true;
        }
    }

    private GameConditions GetGameConditions()
    {
        return GameEngine.Singleton.GetComponent<GameConditions>();
    }

    /// <summary>
    /// Sunrise and sunset (local time) around the solar noon nearest to 'time' at the given place,
    /// from the sunrise equation. Where the sun stays down both are noon; where it stays up they
    /// are half a day either side of noon.
    /// </summary>
    private static void GetSunriseAndSunset(DateTime time, float latitude, float longitude, out DateTime sunrise, out DateTime sunset)
    {
        const double kDeg2Rad = Math.PI / 180.0;
        const double kJ2000 = 2451545.0;

        double julian_date = time.ToUniversalTime().ToOADate() + 2415018.5;
        double mean_noon = Math.Round(julian_date - kJ2000 + longitude / 360.0) - longitude / 360.0;

        double anomaly = ((357.5291 + 0.98560028 * mean_noon) % 360.0) * kDeg2Rad;
        double centre = 1.9148 * Math.Sin(anomaly) + 0.02 * Math.Sin(2.0 * anomaly) + 0.0003 * Math.Sin(3.0 * anomaly);
        double ecliptic_longitude = ((anomaly / kDeg2Rad + centre + 180.0 + 102.9372) % 360.0) * kDeg2Rad;
        double noon = kJ2000 + mean_noon + 0.0053 * Math.Sin(anomaly) - 0.0069 * Math.Sin(2.0 * ecliptic_longitude);

        double declination = Math.Asin(Math.Sin(ecliptic_longitude) * Math.Sin(23.4397 * kDeg2Rad));
        double lat = latitude * kDeg2Rad;
        double cos_hour_angle = (Math.Sin(-0.833 * kDeg2Rad) - Math.Sin(lat) * Math.Sin(declination)) / (Math.Cos(lat) * Math.Cos(declination));
        double half_day = Math.Acos(Math.Max(-1.0, Math.Min(1.0, cos_hour_angle))) / (2.0 * Math.PI);

        sunrise = JulianDateToLocalTime(noon - half_day);
        sunset = JulianDateToLocalTime(noon + half_day);
    }

    private static DateTime JulianDateToLocalTime(double julian_date)
    {
        return DateTime.SpecifyKind(DateTime.FromOADate(julian_date - 2415018.5), DateTimeKind.Utc).ToLocalTime();
    }
}
