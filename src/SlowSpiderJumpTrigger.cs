/*
 * Multiplies the falling velocity of any 2D collider tagged Spider by velocity_dampening each time
 * it enters, so 0.9 removes a tenth.
 */
using UnityEngine;

public class SlowSpiderJumpTrigger : MonoBehaviour {
	
	public float velocity_dampening = 0.9f;

	void OnTriggerEnter2D (Collider2D other)
	{
		if (other.transform != null && other.transform.tag == "Spider") {
			Spider sp = other.gameObject.GetComponent<Spider> ();
			sp.FallingVelocity = sp.FallingVelocity * velocity_dampening;
		}
        
	}

}
