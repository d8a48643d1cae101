/******************* 
 * TSWeather
 * this class describes the weather within the game
/*******************/
using UnityEngine;
using System;

[System.Serializable]
public class TSWeather{
	
	public static string WEATHER		= "weather";
	public static string SNOW			= "snow";
	public static string RAIN			= "rain";
	public static string THUNDERSTORM	= "thunderstorm";
	public static string CLOUDS			= "clouds";
	public static string MOONPHASE		= "moon phase";

	// stored variables
    public bool _snow;
	public bool _rain;
	public bool _thunderstorm;
	public bool _clouds;
    public string _moonphase;

		
	// contructor
	public static TSWeather Create() {
		return new TSWeather{
			_moonphase 		= "New"
		};
	}

    /// <summary>
    ///  The gamewide setting for 'SNOW'
    /// </summary>
    public bool Snow {
        get { return _snow; }
        set { _snow = value; }
    }

    /// <summary>
    ///  The gamewide setting for 'RAIN'
    /// </summary>
    public bool Rain {
        get { return _rain; }
        set { _rain = value; }
    }

    /// <summary>
    ///  The gamewide setting for 'THUNDERSTORM'
    /// </summary>
    public bool Thunderstorm {
        get { return _thunderstorm; }
        set { _thunderstorm = value; }
    }

    /// <summary>
    ///  The gamewide setting for 'CLOUDS'
    /// </summary>
    public bool Clouds {
        get { return _clouds; }
        set { _clouds = value; }
    }

    /// <summary>
    ///  The gamewide setting for 'MOONPHASE'
    /// </summary>
    public string MoonPhase {
        get { return _moonphase; }
        set { _moonphase = value; }
    }
	
    public override string ToString() {
          return string.Format("[TSWeather: rain={0}, thunderstorm={1}, clouds={2}, snow={3}, moon phase={4}]", Rain, Thunderstorm, Clouds, Snow,MoonPhase);
    }
	
	// a function to get the default gamewide setting
	private const float kRandomChanceOfClearSkies = 0.8f;
	/// <summary>
	/// Rolls new weather at most once per day and saves the result, so every launch within a day
	/// gets the same sky. Rain always comes with a thunderstorm, and the moon phase is always
	/// "New".
	/// </summary>
	public static TSWeather GetDefaultWeather(){
		int rainValue = PlayerPrefs.GetInt("RandomWeatherIsRaining", 0);
		DateTime lastDate = new DateTime(1900, 1, 1);
		String lastDateString = PlayerPrefs.GetString("LastRandomWeatherTime", String.Empty);
		
		// the date string is empty, meaning that this is the first-ever game launch
		if(!String.IsNullOrEmpty(lastDateString) && !DateTime.TryParse(lastDateString, out lastDate))
			lastDate = new DateTime(1900, 1, 1);
		
		// check to see if we passed the designated time for randomizing weather, and randomize it if we have
		TimeSpan timeSinceLastWeatherChange = DateTime.Now.Subtract(lastDate);
		// Strictly more than one day. A missing date falls back to 1900, so the first launch
		// always rolls.
		if (timeSinceLastWeatherChange.TotalDays > 1) {
			// Random.Range over floats includes both ends, so about 80% of rolls give clear skies
			// (0) and 20% give rain (1).
			rainValue = (UnityEngine.Random.Range(0.0f, 1.0f) < kRandomChanceOfClearSkies) ? 0 : 1;
			lastDate = DateTime.Now;
		}
		
		// set the playerprefs
		lastDateString = lastDate.ToString();
		// The date is saved even when it did not change. It is written with the current culture's
		// format and read back with DateTime.TryParse; one that no longer parses counts as 1900.
		PlayerPrefs.SetString("LastRandomWeatherTime", lastDateString);
		PlayerPrefs.SetInt("RandomWeatherIsRaining", rainValue);

		// 0 means clear skies and any other stored value means rain.
		if (rainValue == 0) return new TSWeather(){ 
			_moonphase = "New"
		};
		return new TSWeather() {
			_rain = true,
			_thunderstorm = true,
			_moonphase = "New"
		};
	}
}
