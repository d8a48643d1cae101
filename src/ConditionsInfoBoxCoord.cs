/*
 * On enable, fills this object's tk2dTextMesh with localized latitude and longitude labels, each
 * followed by the current location's value.
 */
using UnityEngine;

public class ConditionsInfoBoxCoord : MonoBehaviour 
{

    void OnEnable()
    {
        string lat = TSLocationService.Singleton.CurrentLocation.Latitude.ToString();
        string longi = TSLocationService.Singleton.CurrentLocation.Longitude.ToString();
        string coord = string.Format("{0} {1}, {2} {3}",LocalizationHelper.Lookup("HUD_CONDITION_LATITUDE"), lat, LocalizationHelper.Lookup("HUD_CONDITION_LONGITUDE"), longi);

        tk2dTextMesh mesh = this.gameObject.GetComponent<tk2dTextMesh>();
        mesh.text = coord;
    }
}
