using System;

//
// TSLocation is meant to store the results of a TSLocationQuery such that it can later be sent to a server.
//

[Serializable]
public class TSLocation {
    public static string LOCATION = "location";
    public static string CITY = "city";
    public static string STATE = "state";
    public static string COUNTRY = "country";
    public static string LATITUDE = "latitude";
    public static string LONGITUDE = "longitude";

    // Blackbird coordinates, currently...
    public const float BB_LATITUDE = 43.89085f;
    public const float BB_LONGITUDE = -73.05139f;

    /// <summary>
    /// Public fields are what gets serialized; the properties below are plain pass-throughs with no
    /// checks.
    /// </summary>
    public float _latitude;
    public float _longitude;
    public string _city;
    public string _state;
    public string _country;

    public bool _has_made_successful_query;

    // Query handler may assign this to TRUE is the underlying location cannot be found (or location services are disabled).
    public bool _using_default_location;

    // Factory method, just in case we want to be smarter in the future...
    public static TSLocation Create() {
        TSLocation newLocation = new TSLocation();

        // A new record starts on the Blackbird point, so IsBlackbird is true until real
        // coordinates are assigned.
        newLocation._latitude = BB_LATITUDE;
        newLocation._longitude = BB_LONGITUDE;

        return newLocation;
    }

    public float Latitude
    {
        set { _latitude = value; }
        get { return _latitude; }
    }

    public float Longitude
    {
        set { _longitude = value; }
        get { return _longitude; }
    }

    public string City
    {
        set { _city = value; }
        get { return _city; }
    }

    public string State
    {
        set { _state = value; }
        get { return _state; }
    }

    public string Country
    {
        set { _country = value; }
        get { return _country; }
    }

    public bool HasMadeSuccessfulQuery
    {
        set { _has_made_successful_query = value; }
        get { return _has_made_successful_query; }
    }

    public bool UsingDefaultLocation
    {
        set { _using_default_location = value; }
        get { return _using_default_location; }
    }

    public bool IsBlackbird
    {
        get
        {
            // How close do we have to be, in degrees?
            float kMargin = 0.0001f;

            // Both deltas must be strictly below the margin. For example, a point exactly 0.0001
            // off on either axis is not Blackbird. 0.0001 degrees of latitude is roughly 11
            // metres.
            float latitude_delta = Math.Abs(BB_LATITUDE - _latitude);
            float longitude_delta = Math.Abs(BB_LONGITUDE - _longitude);

            return latitude_delta < kMargin && longitude_delta < kMargin;
        }
    }

    /// <summary>
    /// Copies only the names and keeps this record's coordinates, yet still flags it as default.
    /// Throws on a null default_location.
    /// </summary>
    public void SetNamesToMatchDefaultLocation(TSLocation default_location)
    {
        City = default_location.City;
        State = default_location.State;
        Country = default_location.Country;

        UsingDefaultLocation = true;
    }

    public override string ToString ()
    {
        // State and country are left out.
        return string.Format ("[TSLocation: latitude={0}, longitude={1}, city={2}]", Latitude, Longitude, City);
    }
}
