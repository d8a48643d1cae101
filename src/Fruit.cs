/*
 * Once a collider whose parent is tagged "Spider" enters the trigger, counts
 * TimeBeforeActivatingAttractor down each frame while Attractor is inactive, then activates it
 * below zero.
 */
using UnityEngine;

public class Fruit : MonoBehaviour
{
	bool bCollisionHappened = false;
	public GameObject Attractor;
	public float TimeBeforeActivatingAttractor = 5f;

	private void OnTriggerEnter(Collider other)
	{
		if (bCollisionHappened == true)
			return;

		if (other.transform.parent != null)
		{
			if (other.transform.parent.tag == "Spider")
			{
				bCollisionHappened = true;
			}
		} // other.transform.parent != null
	}

	private void Update()
	{
		if (bCollisionHappened == true)
			if (!Attractor.activeSelf)
			{
				TimeBeforeActivatingAttractor -= Time.deltaTime;
				if (TimeBeforeActivatingAttractor < 0f)
				{
					Attractor.SetActive(true);
				}
			} // Attractor.activeSelf
	} // Update()
}
