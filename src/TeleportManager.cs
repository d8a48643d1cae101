using UnityEngine;
using System.Collections;

/// <summary>
/// Changes the current GamePlane through the GamePlaneManager. A teleport without spiders moves
/// only the view: the transition starts at once and the new plane becomes current on the next
/// frame; isTeleporting holds in between.
/// </summary>
public class TeleportManager : MonoBehaviour
{
	private static TeleportManager s_pSingleton = null;
	public static TeleportManager Singleton { get { return s_pSingleton; } }

	[HideInInspector]
	public bool isTeleporting = false;

	void Awake()
	{
		s_pSingleton = this;
	}

	public void TriggerTeleportNoSpider(GamePlane destination)
	{
		StartCoroutine(TeleportNoSpider(destination));
	}

	IEnumerator TeleportNoSpider(GamePlane destination)
	{
		isTeleporting = true;
		GamePlaneManager plane_manager = GameEngine.Singleton.GetComponent<GamePlaneManager>();

		plane_manager.PrepareForTransition(destination, false);
		yield return null;
		plane_manager.SetCurrentGamePlane(destination, false);

		isTeleporting = false;
	}
}
