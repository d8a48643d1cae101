/*
 * Keeps switching a Rigidbody2D's gravityScale to reverseGScale for reverseGDuration seconds, then
 * restores the original scale captured in Awake.
 */
using UnityEngine;

public class SnowGlobeParticle : MonoBehaviour {

	public float reverseGTimeMIN = 10;
	public float reverseGTimeMAX = 15;
	public float reverseGDuration = 10;
	public float reverseGScale = -0.11f;
	private float timeOfNextReverseG;
	private float timeReverseGEnds;
	private float originalGravityScale;

	void Awake(){
		// Only the first window may start anywhere from 0 to reverseGTimeMAX seconds.
		timeOfNextReverseG = Random.Range(0, reverseGTimeMAX);
		timeReverseGEnds = timeOfNextReverseG + reverseGDuration;
		originalGravityScale = GetComponent<Rigidbody2D> ().gravityScale;
	}

	void Update(){
		if (Time.time > timeReverseGEnds) {
			GetComponent<Rigidbody2D> ().gravityScale = originalGravityScale;
			// Example: a window ending at 20 with a roll of 12 starts the next one at 32 and ends
			// it at 42.
			timeOfNextReverseG = Time.time + Random.Range (reverseGTimeMIN, reverseGTimeMAX);
			timeReverseGEnds = timeOfNextReverseG + reverseGDuration;
		} else if (Time.time > timeOfNextReverseG && Time.time <= timeReverseGEnds) {
			GetComponent<Rigidbody2D> ().gravityScale = reverseGScale;
		}
	}
}
