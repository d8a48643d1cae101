/*
 * On enable, shows one of three world-map labels, each with a day and a night variant. The paradox
 * label shows when any paradox machine is active, the new label when the conditions ID or the
 * real-world city differs from the saved one, and the old label otherwise. The current ID and city
 * are then saved to PreviewLabs.PlayerPrefs for the next comparison. Only element 0 of each array
 * is used, and labels are only switched on, never off.
 */
using UnityEngine;

public class ConditionsHaveChanged : MonoBehaviour
{
    public tk2dTextMesh[] newConditions;
    public tk2dTextMesh[] oldConditions;
    public tk2dTextMesh[] paradoxConditions;

    public tk2dTextMesh[] newConditions_Night;
    public tk2dTextMesh[] oldConditions_Night;
    public tk2dTextMesh[] paradoxConditions_Night;

    int prevConditionsID;
    int prevLocation;
    /// <summary>
    /// The ID is saved minus mod and read back plus mod. For example, ID 3 is saved as -47 and read
    /// back as 3.
    /// </summary>
    static int mod = 50;

    void OnEnable()
    {
        GameConditions gameConditions = GameEngine.Singleton.GetComponent<GameConditions>();
        int currentConditionsID = GameConditions.GetIDFromConditions(gameConditions.CurrentWeather, gameConditions.CurrentTime);

        prevConditionsID = PreviewLabs.PlayerPrefs.GetInt("PrevWorldMapConditionsID") + mod;
        bool hasRealWorldLocationChanged = false;

        string cityCheck = string.Empty;
        // With no location service, the city check is skipped, the location counts as unchanged,
        // and an empty city is saved.
        if (TSLocationService.Singleton != null)
        {
            cityCheck = TSLocationService.Singleton.CurrentLocation.City;
            string cityPref = PreviewLabs.PlayerPrefs.GetString("PrevWorldMapRealWorldLocation");
            if (cityCheck != cityPref)
            {
                hasRealWorldLocationChanged = true;
            }
        }

        // The paradox label takes precedence even when the conditions have changed.
        if (SaveManager.Singleton.CurrentSession.IsAnyParadoxMachineActive())
        {
            if (gameConditions.CurrentTime == Condition_Time.DAY)
            {
                paradoxConditions[0].gameObject.SetActive(true);
            }
            else
            {
                paradoxConditions_Night[0].gameObject.SetActive(true);
            }
        }
        else if (hasRealWorldLocationChanged || prevConditionsID != currentConditionsID)
        {
            if (gameConditions.CurrentTime == Condition_Time.DAY)
            {
                newConditions[0].gameObject.SetActive(true);
            }
            else  
            {
                newConditions_Night[0].gameObject.SetActive(true);
            }
        }
        else
        {
            if (gameConditions.CurrentTime == Condition_Time.DAY)
            {
                oldConditions[0].gameObject.SetActive(true);
            }
            else
            {
                oldConditions_Night[0].gameObject.SetActive(true);
            }
        }

        PreviewLabs.PlayerPrefs.SetInt("PrevWorldMapConditionsID", currentConditionsID - mod);
        PreviewLabs.PlayerPrefs.SetString("PrevWorldMapRealWorldLocation", cityCheck);
    }

    /// <summary>
    /// Saves 50, which OnEnable then reads back as 100 (50 plus mod).
    /// </summary>
    public static void ResetSavedConditions()
    {
        PreviewLabs.PlayerPrefs.SetInt("PrevWorldMapConditionsID", mod);
    }
}
