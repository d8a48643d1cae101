using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class ConditionsTests : IDisposable
{
    readonly string m_DataPath = GameRun.NewDataFolder();

    public void Dispose()
    {
        if (Directory.Exists(m_DataPath))
        {
            Directory.Delete(m_DataPath, true);
        }
    }

    // A save whose current slot has finished training: its next start goes from the returning screen to the map.
    public static void MakeTrainedSave(string dataFolder)
    {
        GameRun.Start(dataFolder);
        BootTests.UntilBooted();
        SaveManager.Singleton.CurrentSession.TotalGameTime = 60f;
        SaveManager.Singleton.CurrentSession.HighScorePerLevel["CarriageHouse"][0] = 500;
        EngineHost.Quit();
    }

    // Starts the player on the save with the device at that place (location services off without one) and the
    // weather of the day already rolled (rolled anew without one), then plays from the returning screen onto the map.
    public static WorldMapManager StartOnWorldMap(string dataFolder, Vector2? place = null, bool? rainToday = null)
    {
        GameRun.Start(dataFolder);
        if (place.HasValue)
        {
            Input.SetLocationEnabled(true);
            Input.SetLocation(place.Value.x, place.Value.y);
        }
        if (rainToday.HasValue)
        {
            WeatherRolled(rainToday.Value, DateTime.Now);
        }
        BootTests.UntilBooted();
        Assert.True(Program.Click("PlayButton"));
        Assert.True(GameRun.RunUntil(() => Application.loadedLevelName == "XX_WORLDMAP" && !GameEngine.s_bLevelLoading));
        EngineHost.RunFrames(2);
        return GameObject.FindWithTag("WorldMapManager").GetComponent<WorldMapManager>();
    }

    // A place on the equator where the sun now stands highest (noon) or lowest.
    public static Vector2 Place(bool noon)
    {
        float longitude = (12f - (float)DateTime.UtcNow.TimeOfDay.TotalHours) * 15f + (noon ? 0f : 180f);
        return new Vector2(0f, Mathf.Repeat(longitude + 180f, 360f) - 180f);
    }

    // The weather roll as TSWeather keeps it.
    public static void WeatherRolled(bool rain, DateTime when)
    {
        UnityEngine.PlayerPrefs.SetInt("RandomWeatherIsRaining", rain ? 1 : 0);
        UnityEngine.PlayerPrefs.SetString("LastRandomWeatherTime", when.ToString());
    }

    public static GameConditions Conditions
    {
        get { return GameEngine.Singleton.GetComponent<GameConditions>(); }
    }

    // The location service reads the device's place: where the sun is up it is day, half a world away it is night;
    // with location services off it is at the default place.
    [Fact]
    public void TheDevicePlaceDecidesDayOrNightAndWithoutItTheDefaultPlaceIsUsed()
    {
        MakeTrainedSave(m_DataPath);
        StartOnWorldMap(m_DataPath, Place(true));
        Assert.Equal(Condition_Time.DAY, Conditions.CurrentTime);
        TSLocation location = TSLocationService.Singleton.CurrentLocation;
        Assert.Equal(Place(true).y, location.Longitude, 1);
        Assert.False(location.UsingDefaultLocation);
        EngineHost.Quit();

        StartOnWorldMap(m_DataPath, Place(false));
        Assert.Equal(Condition_Time.NIGHT, Conditions.CurrentTime);
        EngineHost.Quit();

        StartOnWorldMap(m_DataPath);
        location = TSLocationService.Singleton.CurrentLocation;
        Assert.True(location.UsingDefaultLocation && location.IsBlackbird);
        Assert.Equal("Blackbird Estate", location.City);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // The weather of a day is rolled once: a roll of today is kept, one more than a day old is rolled anew.
    [Fact]
    public void TheWeatherIsRolledOnceADay()
    {
        GameRun.Start(m_DataPath);
        DateTime today = DateTime.Now.AddHours(-1);
        WeatherRolled(true, today);
        BootTests.UntilBooted();
        Assert.Equal(Condition_Weather.RAINY, Conditions.CurrentWeather);
        Assert.Equal(today.ToString(), UnityEngine.PlayerPrefs.GetString("LastRandomWeatherTime"));
        EngineHost.Quit();

        GameRun.Start(m_DataPath);
        WeatherRolled(true, DateTime.Now.AddDays(-2));
        BootTests.UntilBooted();
        DateTime rolled = Convert.ToDateTime(UnityEngine.PlayerPrefs.GetString("LastRandomWeatherTime"));
        Assert.True((DateTime.Now - rolled).TotalMinutes < 1);
        EngineHost.Quit();

        // A date kept in a form this locale doesn't read (saved under another) is rolled anew too.
        GameRun.Start(m_DataPath);
        UnityEngine.PlayerPrefs.SetString("LastRandomWeatherTime", "14.12.2026 16:47:41");
        BootTests.UntilBooted();
        Assert.Equal(0, EngineHost.ExceptionCount);
        rolled = Convert.ToDateTime(UnityEngine.PlayerPrefs.GetString("LastRandomWeatherTime"));
        Assert.True((DateTime.Now - rolled).TotalMinutes < 1);
    }

    // On the map the time machine asks first, at its price, then turns day into night and holds it for the slot,
    // also after a restart, where the map tells of the paradox; used again it gives the real time back.
    [Fact]
    public void TheTimeMachineSwitchesDayAndNightAndHoldsItUntilUsedAgain()
    {
        MakeTrainedSave(m_DataPath);
        WorldMapManager map = StartOnWorldMap(m_DataPath, Place(true));
        Assert.Equal(Condition_Time.DAY, Conditions.CurrentTime);
        Assert.True(Program.Click("TimeMachineButton"));
        Assert.Equal("Turn day into night, or night into day, for 5 silk?", GameObject.Find("TimeMachinePrompt").GetComponent<tk2dTextMesh>().text);
        Assert.True(Program.Click("MachineOkButton"));
        Assert.Equal(Condition_Time.NIGHT, Conditions.CurrentTime);
        Assert.True(SaveManager.Singleton.CurrentSession.TimeMachineActive);
        Assert.False(map.MachineConfirmRoot.activeSelf);
        EngineHost.Quit();

        StartOnWorldMap(m_DataPath, Place(true));
        Assert.Equal(Condition_Time.NIGHT, Conditions.CurrentTime);
        Assert.NotNull(GameObject.Find("ParadoxNight"));
        Assert.True(Program.Click("TimeMachineButton"));
        Assert.True(Program.Click("MachineOkButton"));
        Assert.Equal(Condition_Time.DAY, Conditions.CurrentTime);
        Assert.False(SaveManager.Singleton.CurrentSession.IsAnyParadoxMachineActive());
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // The weather device holds only the weather: the time of day still follows the place.
    [Fact]
    public void TheWeatherDeviceHoldsTheWeatherWhileTheTimeFollowsThePlace()
    {
        MakeTrainedSave(m_DataPath);
        StartOnWorldMap(m_DataPath, Place(true), false);
        Assert.True(Program.Click("WeatherDeviceButton"));
        Assert.True(Program.Click("MachineOkButton"));
        Assert.Equal(Condition_Weather.RAINY, Conditions.CurrentWeather);
        EngineHost.RunFrames(1);
        Assert.NotNull(GameObject.Find("RainOverMap"));
        EngineHost.Quit();

        StartOnWorldMap(m_DataPath, Place(false), false);
        Assert.Equal(Condition_Weather.RAINY, Conditions.CurrentWeather);
        Assert.Equal(Condition_Time.NIGHT, Conditions.CurrentTime);
    }

    // A new game in a slot whose old game had the time machine on is played in the real time of day.
    [Fact]
    public void ANewGameIsNotHeldByTheOldGamesMachine()
    {
        MakeTrainedSave(m_DataPath);
        StartOnWorldMap(m_DataPath, Place(true));
        SaveManager.Singleton.GetSessionForIndex(1).TimeMachineActive = true;
        PreviewLabs.PlayerPrefs.SetInt("S1_LOCATION_SERVICE_CONDITIONS_ID", GameConditions.GetIDFromConditions(Condition_Weather.CLEAR, Condition_Time.NIGHT));

        SaveManager.Singleton.StartNewGame(1);
        Assert.Equal(Condition_Time.DAY, Conditions.CurrentTime);
    }

    // The condition index is weather first: clear day, clear night, rainy day, rainy night; an unknown index (a
    // leaderboard row of an unknown condition) reads as a clear day.
    [Fact]
    public void TheConditionIndexCountsWeatherFirstAndAnUnknownOneIsAClearDay()
    {
        Assert.Equal(2, GameConditions.GetIDFromConditions(Condition_Weather.RAINY, Condition_Time.DAY));
        Condition_Weather weather;
        Condition_Time time;
        GameConditions.GetConditionsFromIDIndex(3, out weather, out time);
        Assert.Equal((Condition_Weather.RAINY, Condition_Time.NIGHT), (weather, time));
        GameConditions.GetConditionsFromIDIndex(-1, out weather, out time);
        Assert.Equal((Condition_Weather.CLEAR, Condition_Time.DAY), (weather, time));
    }

    // The moon phase of a date: known new, first quarter and full moons of 2024.
    [Fact]
    public void TheMoonPhaseOfADate()
    {
        Assert.Equal(Condition_MoonPhase.NEW, TSLocationService.DateTimeToMoonPhase(new DateTime(2024, 1, 11, 12, 0, 0, DateTimeKind.Utc)));
        Assert.Equal(Condition_MoonPhase.FIRST_QUARTER, TSLocationService.DateTimeToMoonPhase(new DateTime(2024, 1, 18, 4, 0, 0, DateTimeKind.Utc)));
        Assert.Equal(Condition_MoonPhase.FULL, TSLocationService.DateTimeToMoonPhase(new DateTime(2024, 1, 25, 18, 0, 0, DateTimeKind.Utc)));
    }

    // The courtyard follows the conditions: on a rainy night the rain and the moonlight show, the night's rainy
    // lightmaps are set, the ant that sleeps at night rests, the one that shelters from rain too; by a clear day none
    // of that, and both crawl.
    [Fact]
    public void TheCourtyardFollowsTheConditions()
    {
        MakeTrainedSave(m_DataPath);
        StartOnWorldMap(m_DataPath, Place(false), true);
        EnterCourtyard();
        Assert.True(GameObject.Find("RainOutside") != null && GameObject.Find("Moonlight") != null);
        Assert.Equal("Courtyard_NIGHT_RAINY", LightmapSettings.lightmaps[0].lightmapFar.name);
        Assert.IsType<InsectBehavior_Timer>(Insect("Sleeper").GetCurrentBehavior());
        Assert.IsType<InsectBehavior_Timer>(Insect("Shelterer").GetCurrentBehavior());
        EngineHost.Quit();

        StartOnWorldMap(m_DataPath, Place(true), false);
        EnterCourtyard();
        Assert.True(GameObject.Find("RainOutside") == null && GameObject.Find("Moonlight") == null);
        Assert.Equal("Courtyard_DAY_CLEAR", LightmapSettings.lightmaps[0].lightmapFar.name);
        Assert.IsType<InsectBehavior_Crawl>(Insect("Sleeper").GetCurrentBehavior());
        Assert.IsType<InsectBehavior_Crawl>(Insect("Shelterer").GetCurrentBehavior());
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    public static void EnterCourtyard()
    {
        Assert.True(Program.Click("Button_Courtyard"));
        Assert.True(GameRun.RunUntil(() => Application.loadedLevelName == LevelCourtyard.Name && HUDManager.Singleton.IsInStandardPlayMode()));
    }

    static Insect Insect(string name)
    {
        return GameObject.Find(name).GetComponent<Insect>();
    }

    // The map's conditions box: with the device's place it shows the weather, then the place's coordinates; with
    // location services off it says so, and the map's notice says the default place is played.
    [Fact]
    public void TheConditionsBoxShowsWeatherAndPlaceOrThatLocationServicesAreOff()
    {
        MakeTrainedSave(m_DataPath);
        StartOnWorldMap(m_DataPath, new Vector2(48.5f, 2.25f), false);
        Assert.NotNull(GameObject.Find("LocationOn"));
        Assert.True(Program.Click("ConditionsButton"));
        Assert.StartsWith("Clear ", GameObject.Find("OverviewWeather").GetComponent<tk2dTextMesh>().text);
        Assert.True(Program.Click("LocationTab"));
        Assert.Equal("Latitude 48.5, Longitude 2.25", GameObject.Find("Coordinates").GetComponent<tk2dTextMesh>().text);
        Assert.Null(GameObject.Find("Overview"));
        EngineHost.Quit();

        StartOnWorldMap(m_DataPath);
        Assert.NotNull(GameObject.Find("LocationOff"));
        Assert.True(Program.Click("ConditionsButton"));
        Assert.NotNull(GameObject.Find("ServicesOff"));
        Assert.Null(GameObject.Find("Overview"));
    }

    // The map's label: the first visit of a start finds new conditions; back on the map (as a level's end goes back)
    // the same day; with a machine on, a paradox.
    [Fact]
    public void TheMapTellsWhetherTheConditionsChangedSinceTheLastVisit()
    {
        MakeTrainedSave(m_DataPath);
        StartOnWorldMap(m_DataPath, Place(true), false);
        Assert.NotNull(GameObject.Find("NewConditions"));
        Assert.Null(GameObject.Find("OldConditions"));
        BackToMap();
        Assert.NotNull(GameObject.Find("OldConditions"));
        Assert.Null(GameObject.Find("NewConditions"));
        Assert.True(Program.Click("WeatherDeviceButton"));
        Assert.True(Program.Click("MachineOkButton"));
        BackToMap();
        Assert.NotNull(GameObject.Find("Paradox"));
    }

    // Leaves the map for the courtyard and comes back, as the level's end does.
    static void BackToMap()
    {
        EnterCourtyard();
        GameEngine.NotifyLevelAborted();
        HUDManager.Singleton.TransitionAndLoadLevel("XX_WORLDMAP");
        Assert.True(GameRun.RunUntil(() => Application.loadedLevelName == "XX_WORLDMAP" && !GameEngine.s_bLevelLoading));
        EngineHost.RunFrames(2);
    }
}
