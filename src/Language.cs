/*
 * Maps keys to display text through one active table, chosen from s_Tables by the two-letter ISO
 * name of the current UI culture. Get picks that table on its first call, and
 * CheckLanguageUpToDate can be called again at any time to pick it anew. With only the "en" table
 * registered, every culture resolves to the English strings. Get does no formatting, so tokens
 * such as {TIMECOST} or {I_EATCOUNT} come back as written for the caller to replace.
 */
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Localized strings by key, in the device's language when a table exists for it and in English
/// otherwise. A key with no entry comes back unchanged.
/// </summary>
public static class Language
{
    /// <summary>
    /// The English text is also the fallback for any language without its own table. The collection
    /// initialiser calls Add, so a duplicate key here would throw when the class is first
    /// initialised.
    /// </summary>
    static readonly Dictionary<string, string> s_English = new Dictionary<string, string>
    {
        { "HUD_SIXTY_SECONDS_LEFT", "60 seconds left!" },
        { "HUD_THIRTY_SECONDS_LEFT", "30 seconds left!" },
        { "HUD_FIFTEEN_SECONDS_LEFT", "15 seconds left!" },
        { "HUD_FIVE_SECONDS_LEFT", "5" },
        { "HUD_FOUR_SECONDS_LEFT", "4" },
        { "HUD_THREE_SECONDS_LEFT", "3" },
        { "HUD_TWO_SECONDS_LEFT", "2" },
        { "HUD_ONE_SECOND_LEFT", "1" },
        { "HUD_OUT_OF_SILK", "Out of silk!" },
        { "HUD_LOW_SILK", "Low on silk!" },
        { "HUD_STRONG_WEB_MADE", "Strong web!" },
        { "HUD_FRENZY_ACTIVATED", "Frenzy!" },
        { "HUD_FRENZY_EXPIRED", "Frenzy over" },
        { "HUD_MULTIPLIER_MAX", "Max multiplier!" },
        { "HUD_MULTIPLIER_RESET", "Multiplier reset" },
        { "HUD_RANK_LEVEL_UP", "New rank:" },
        { "HUD_ACHIEVEMENT_UNLOCKED", "Achievement unlocked" },
        { "HUD_INSECT_DISCOVERED", "New insect discovered" },
        { "HUD_CONDITION_LATITUDE", "Latitude" },
        { "HUD_CONDITION_LONGITUDE", "Longitude" },
        { "HUD_WEATHER_CLEAR_DAY", "Clear day" },
        { "HUD_WEATHER_CLEAR_NIGHT", "Clear night" },
        { "HUD_WEATHER_RAIN_DAY", "Rainy day" },
        { "HUD_WEATHER_RAIN_NIGHT", "Rainy night" },
        { "WORLDMAP_USE_TIME_MACHINE", "Turn day into night, or night into day, for {TIMECOST} silk?" },
        { "WORLDMAP_USE_WEATHER_DEVICE", "Bring the rain, or clear the sky, for {WEATHERCOST} silk?" },
        { "SCOREBOARD_FIRST_PLACE", "1st" },
        { "SCOREBOARD_SECOND_PLACE", "2nd" },
        { "SCOREBOARD_THIRD_PLACE", "3rd" },

        { "RANK_0_UNRANKED", "Unranked" },
        { "RANK_1_SEARCHER", "Searcher" },
        { "RANK_2_APPRENTICE", "Apprentice" },
        { "RANK_3_SCHOLAR", "Scholar" },
        { "RANK_4_KNIGHT", "Knight" },

        { "CarriageHouse", "Carriage House" },
        { "MENU_TOTAL_SCORE", "Total Score" },

        { "INSECT_BROWSER_INFO", "Eaten: {I_EATCOUNT}  Silk: {I_SILK}  Score: {I_SCORE}" },
        { "INSECT_ANT", "Ant" },
        { "INSECT_CLUSTERFLY", "Cluster Fly" },
        { "INSECT_CRICKET", "Cricket" },
        { "INSECT_DRAGONFLY", "Dragonfly" },
        { "INSECT_FIREFLY", "Firefly" },
        { "INSECT_GNAT", "Gnat" },
        { "INSECT_HORNET_ANGRY", "Angry Hornet" },
        { "INSECT_INCHWORM", "Inchworm" },
        { "INSECT_LADYBUG", "Ladybug" },
        { "INSECT_MARSHFLY", "Marsh Fly" },
        { "INSECT_MOSQUITO", "Mosquito" },
        { "INSECT_MOTH", "Moth" },
        { "INSECT_SNAKEFLY", "Snakefly" },

        { "achievement_architect", "Architect" },
        { "achievement_bestlaidplans", "Best Laid Plans" },
        { "achievement_dedication", "Dedication" },
        { "achievement_dessert", "Dessert" },
        { "achievement_entrapment", "Entrapment" },
        { "achievement_first_gnat", "First Gnat" },
        { "achievement_hexagon", "Hexagon" },
        { "achievement_hidden_4", "The Magic Spin" },
        { "achievement_knight_eternal", "Eternal Knight" },
        { "achievement_knight_golden", "Golden Knight" },
        { "achievement_knight_solar", "Solar Knight" },
        { "achievement_mightynine", "Mighty Nine" },
        { "achievement_morbidfascination", "Morbid Fascination" },
        { "achievement_rank_knight", "Knighted" },
        { "achievement_serpentseven", "Serpent Seven" },
        { "achievement_shishkebab", "Shish Kebab" },
        { "achievement_straighteight", "Straight Eight" },
        { "achievement_tackledragonflyhornet", "Dragonfly and Hornet" },
        { "achievement_tacklegnatcluster", "Gnat Cluster" },
        { "achievement_tenbyten", "Ten by Ten" },
        { "achievement_traveller", "Traveller" },
        { "achievement_zorro", "Zorro" },
    };

    /// <summary>
    /// Keyed by TwoLetterISOLanguageName, such as "en". s_English must be declared above this
    /// field, because static initialisers run in textual order and it would otherwise still be null
    /// here.
    /// </summary>
    static readonly Dictionary<string, Dictionary<string, string>> s_Tables = new Dictionary<string, Dictionary<string, string>>
    {
        { "en", s_English },
    };

    /// <summary>
    /// Null until Get or CheckLanguageUpToDate first runs. After that it is never null, because a
    /// failed lookup falls back to s_English.
    /// </summary>
    static Dictionary<string, string> s_CurrentTable = null;

    public static string Get(string key)
    {
        // The table is chosen lazily, so no setup call is needed before the first lookup.
        if (s_CurrentTable == null)
        {
            CheckLanguageUpToDate();
        }

        string text;
        // A null key makes TryGetValue throw ArgumentNullException instead of reaching the
        // fallback below.
        if (s_CurrentTable.TryGetValue(key, out text))
        {
            return text;
        }
        // Callers never get null. Get("CarriageHouse") gives "Carriage House", while an unlisted
        // key is shown on screen exactly as typed.
        return key;
    }

    /// <summary>
    /// Picks the table again, since the device language may have changed while the game was away.
    /// </summary>
    public static void CheckLanguageUpToDate()
    {
        // A German UI culture yields "de", and the invariant culture yields "iv". Neither has a
        // table, so both end up in English.
        string language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        // On a miss, TryGetValue writes null into s_CurrentTable, so the assignment below is what
        // keeps the table usable.
        if (!s_Tables.TryGetValue(language, out s_CurrentTable))
        {
            s_CurrentTable = s_English;
        }
    }
}
