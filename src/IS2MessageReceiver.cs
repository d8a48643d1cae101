/*
 * Base for components that react when another component calls OnS2Message.
 */
using UnityEngine;

public abstract class IS2MessageReceiver : MonoBehaviour
{
	public abstract void OnS2Message();
}
