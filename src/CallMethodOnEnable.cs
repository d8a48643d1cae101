/*
 * Each time this is enabled, calls the method named callMethodString on callMethodTarget's
 * components by message.
 */
using UnityEngine;

public class CallMethodOnEnable : MonoBehaviour 
{
	public GameObject callMethodTarget;
	public string callMethodString = string.Empty;
	
	private void OnEnable()
	{
		callMethodTarget.SendMessage(callMethodString);
	}
}
