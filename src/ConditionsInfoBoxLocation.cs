/*
 * On enable, sets this object's tk2dTextMesh to the current location's city, state and country,
 * one per line.
 */
using UnityEngine;

public class ConditionsInfoBoxLocation : MonoBehaviour 
{

    void OnEnable()
    {
        string city = TSLocationService.Singleton.CurrentLocation.City;
        string state = TSLocationService.Singleton.CurrentLocation.State;
        string country = TSLocationService.Singleton.CurrentLocation.Country;
        string location = city + "\n" + state + "\n" + country;

        tk2dTextMesh mesh = this.gameObject.GetComponent<tk2dTextMesh>();
        mesh.text = location;
    }
}
