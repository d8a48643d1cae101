using UnityEngine;

/// <summary>
/// Sends one analytics event with the configured string when the object starts.
/// </summary>
public class SendAnalyticsEvent : MonoBehaviour {

	public string event_string = string.Empty;
	// Use this for initialization
	private void Start () {
		Metrics.SendEvent(event_string);
	}
}
