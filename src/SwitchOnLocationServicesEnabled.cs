using UnityEngine;
using UnityEngine.Events;

public class SwitchOnLocationServicesEnabled : MonoBehaviour {
	public GameObject OnServicesEnabled;
	public GameObject OnServicesDisabled;
    public bool IfLocationIsBlackbirdEstateTreatAsDisabled = true;

	/// <summary>
	/// Runs on every enable, so the choice is refreshed each time this object is shown, not while
	/// it stays active.
	/// </summary>
	void OnEnable()  {
		bool locationOn = Settings.Singleton.AreLocationServicesEnabled();
        // Stays false when no TSLocationService singleton exists, so a missing service never
        // counts as Blackbird.
        bool isBlackbirdLocation = false;

        // Test to see if we're on top of the Blackbird Estate (in which case, the game is intended to act as if
        // location servicse are disabled).
        if (TSLocationService.Singleton != null &&  TSLocationService.Singleton.CurrentLocation.IsBlackbird)
        {
            isBlackbirdLocation = true;
        }

        Debug.Log("SwitchOnLocationServicesEnabled:  AreLocationServicesEnabled? " + locationOn + " / Is Blackbird? " + isBlackbirdLocation);

        // Locations services seem to be enabled, but we're on Blackbird and we should treat that as the services being disabled...
        if (!locationOn || (IfLocationIsBlackbirdEstateTreatAsDisabled && isBlackbirdLocation))
        {
            
			// Either target may be left unassigned. In both branches the object being hidden is
			// switched off before the other is switched on.
			if (OnServicesEnabled) {
                OnServicesEnabled.SetActive(false);
			}
			if (OnServicesDisabled) {
                OnServicesDisabled.SetActive(true);
			}
		}
		else {
			if (OnServicesDisabled) {
                OnServicesDisabled.SetActive(false);
			}
			if (OnServicesEnabled) {
                OnServicesEnabled.SetActive(true);
			}
		}
	}
}
