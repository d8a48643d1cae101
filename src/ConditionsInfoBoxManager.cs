/*
 * Chooses which panel of a conditions info box is visible. On enable it shows a services-disabled
 * notice when location services are off or the current location is marked IsBlackbird, and shows
 * the overview otherwise. The Show methods switch the overview, location and weather panels and
 * the two notice variants so that the chosen one is active.
 */
using UnityEngine;

public class ConditionsInfoBoxManager : MonoBehaviour {
	public GameObject overviewParent;
	public GameObject locationParent;
	public GameObject weatherParent;
	public GameObject servicesDisabledParent;
    public GameObject servicesDisabledParent_iOS;

    void OnEnable()
    {
        bool locationServicesEnabled = Settings.Singleton.AreLocationServicesEnabled();
        bool isBlackBird = false;

        // The null check means that with no location service, only the settings flag decides.
        if(TSLocationService.Singleton != null && TSLocationService.Singleton.CurrentLocation.IsBlackbird)
        {
            isBlackBird = true;
        }

        if (!locationServicesEnabled || isBlackBird)
        {
            ShowServicesDisabledDialog();
        }
        else
        {
            ShowOverview();
        }
    }

    void ShowServicesDisabledDialog()
    {
        overviewParent.SetActive(false);
        locationParent.SetActive(false);
        weatherParent.SetActive(false);
        // On iOS the iOS-specific notice is used, and the other notice parent is left untouched.
        if (SwitchOnPlatform.GetCurrentPlatform() == SpiderPlatform.iOS)
        {
            servicesDisabledParent_iOS.SetActive(true);
        }
        else
        {
            servicesDisabledParent.SetActive(true);
        }
    }

    /// <summary>
    /// Setting all five parents leaves only the overview active, whatever was shown before.
    /// </summary>
    void ShowOverview()
    {
        servicesDisabledParent_iOS.SetActive(false);
        servicesDisabledParent.SetActive(false);
        overviewParent.SetActive(true);
        locationParent.SetActive(false);
        weatherParent.SetActive(false);
    }

    void ShowLocation()
    {
        servicesDisabledParent_iOS.SetActive(false);
        servicesDisabledParent.SetActive(false);
        overviewParent.SetActive(false);
        locationParent.SetActive(true);
        weatherParent.SetActive(false);
    }

    void ShowWeather()
    {
        servicesDisabledParent_iOS.SetActive(false);
        servicesDisabledParent.SetActive(false);
        overviewParent.SetActive(false);
        locationParent.SetActive(false);
        weatherParent.SetActive(true);
    }
}
