// The world map's screen around its level buttons: the buttons of the courtyard, the hold and the insect house, the
// label that tells whether the conditions changed since the last visit, the location notice, the conditions box
// (overview, place, weather, or location services off), the time machine and the weather device with their
// confirmation, the settings and credits buttons, the well, the rain over the map, and the refresh of the conditions on
// each visit. Also the credits prefab the main menu rolls.
using UnityEngine;
using static Build;

public static class WorldMapScreen
{
    public static void Build(WorldMapManager manager)
    {
        GameObject map_ui = manager.SettingsScreenUIRoot.gameObject;
        GameObject ui_master = GameObject.FindWithTag("UIMaster");
        Obj("RefreshLocationServices").AddComponent<RefreshLocationServices>();

        LevelButton(map_ui, LevelCourtyard.Name);
        LevelButton(map_ui, LevelHold.Name);
        LevelButton(map_ui, LevelInsects.Name);

        ConditionsHaveChanged changed = Obj("ConditionsLabel", map_ui).AddComponent<ConditionsHaveChanged>();
        changed.newConditions = Label("NewConditions", changed.gameObject, "New conditions today.");
        changed.newConditions_Night = Label("NewConditionsNight", changed.gameObject, "New conditions tonight.");
        changed.oldConditions = Label("OldConditions", changed.gameObject, "The same day as last time.");
        changed.oldConditions_Night = Label("OldConditionsNight", changed.gameObject, "The same night as last time.");
        changed.paradoxConditions = Label("Paradox", changed.gameObject, "A paradox: a machine holds this day.");
        changed.paradoxConditions_Night = Label("ParadoxNight", changed.gameObject, "A paradox: a machine holds this night.");

        SwitchOnLocationServicesEnabled notice = Obj("LocationNotice", map_ui).AddComponent<SwitchOnLocationServicesEnabled>();
        notice.OnServicesEnabled = Label("LocationOn", notice.gameObject, "Playing at your location.")[0].gameObject;
        notice.OnServicesDisabled = Label("LocationOff", notice.gameObject, "Location services off: playing at Blackbird Estate.")[0].gameObject;

        GameObject box = Off("ConditionsInfoBox", map_ui);
        ConditionsInfoBoxManager info = box.AddComponent<ConditionsInfoBoxManager>();
        info.overviewParent = Off("Overview", box);
        Text("OverviewWeather", info.overviewParent).gameObject.AddComponent<ConditionsInfoBoxWeather>();
        Button("LocationTab", info.overviewParent, "Place", box, "ShowLocation");
        Button("WeatherTab", info.overviewParent, "Weather", box, "ShowWeather");
        info.locationParent = Off("LocationPanel", box);
        Text("Place", info.locationParent).gameObject.AddComponent<ConditionsInfoBoxLocation>();
        Text("Coordinates", info.locationParent).gameObject.AddComponent<ConditionsInfoBoxCoord>();
        Button("LocationBackTab", info.locationParent, "Back", box, "ShowOverview");
        info.weatherParent = Off("WeatherPanel", box);
        Text("Weather", info.weatherParent).gameObject.AddComponent<ConditionsInfoBoxWeather>();
        Button("WeatherBackTab", info.weatherParent, "Back", box, "ShowOverview");
        info.servicesDisabledParent = Label("ServicesOff", box, "Location services are off: the conditions are those of Blackbird Estate.")[0].gameObject;
        info.servicesDisabledParent_iOS = Label("ServicesOff_iOS", box, "Allow location in the device's privacy settings.")[0].gameObject;
        Button("ConditionsButton", map_ui, "Conditions", null, null, box);

        Button("TimeMachineButton", map_ui, "Time machine", manager.gameObject, "ShowTimeMachineConfirm");
        Button("WeatherDeviceButton", map_ui, "Weather device", manager.gameObject, "ShowWeatherDeviceConfirm");
        manager.MachineConfirmRoot = Off("MachineConfirm");
        ConfrimUseMachineSwitch machine = manager.MachineConfirmRoot.AddComponent<ConfrimUseMachineSwitch>();
        machine.worldMapManager = manager;
        machine.timeObject = Prompt("TimeMachinePrompt", manager.MachineConfirmRoot, "WORLDMAP_USE_TIME_MACHINE");
        machine.weatherObject = Prompt("WeatherDevicePrompt", manager.MachineConfirmRoot, "WORLDMAP_USE_WEATHER_DEVICE");
        Button("MachineOkButton", manager.MachineConfirmRoot, "OK", manager.gameObject, "UseMachine");
        Button("MachineCancelButton", manager.MachineConfirmRoot, "Cancel", manager.gameObject, "HideMachineConfirm");

        Button("MapSettingsButton", map_ui, "Settings", ui_master, "ShowSettingsDialog");
        Button("CreditsButton", map_ui, "Credits", ui_master, "ShowCredits");

        // The well shows once it is unlocked.
        GameObject well = Obj("Well", map_ui);
        well.AddComponent<HideWellSprite>();
        Text("WellText", well, "The well");

        ActivateByCurrentConditionsRunTime rain = Obj("MapWeather").AddComponent<ActivateByCurrentConditionsRunTime>();
        rain.Clear_doAction = false;
        rain.deactiveIfConditionsDontMatch = true;
        rain.toActivate = new[] { Label("RainOverMap", rain.gameObject, "Rain falls on the manor.")[0].gameObject };
    }

    // The credits: they roll for ten seconds, or until skipped; rolled from play (a last level's portal), they take the
    // keyboard for the menus.
    public static GameObject Credits(GameObject ui_master)
    {
        return EngineHost.Asset(() =>
        {
            GameObject go = new GameObject("Credits");
            go.AddComponent<CreditsManager>().credits_time = 10f;
            go.AddComponent<UISetInputContext>();
            Text("CreditsText", go, "A spider's tale, told by its makers.");
            Button("SkipCreditsButton", go, "Skip", ui_master, "DismissCredits");
            return go;
        });
    }

    static void LevelButton(GameObject map_ui, string level)
    {
        GameObject go = Text("Button_" + level, map_ui, level).gameObject;
        go.AddComponent<tk2dUIItem>();
        go.AddComponent<WorldMapButton>().level_filename = level;
    }

    // A text that starts switched off, as the one entry of a label list.
    static tk2dTextMesh[] Label(string name, GameObject parent, string text)
    {
        tk2dTextMesh mesh = Text(name, parent, text);
        mesh.gameObject.SetActive(false);
        return new[] { mesh };
    }

    // A localised text, its placeholders filled.
    static GameObject Prompt(string name, GameObject parent, string key)
    {
        tk2dTextMesh mesh = Text(name, parent);
        mesh.textKey = key;
        return mesh.gameObject;
    }
}
