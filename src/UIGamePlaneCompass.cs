using UnityEngine;

/// <summary>
/// The HUD compass: shows the icon of the room face (wall, ceiling or floor) the current plane is.
/// </summary>
public class UIGamePlaneCompass : MonoBehaviour
{
	public GameObject[] direction_icons;	// one per CompassDirection, in its order

	public void SetCompassDirection(CompassDirection direction, bool bImmediate)
	{
		for (int i = 0; i < direction_icons.Length; ++i)
		{
			if (i == (int)direction)
				direction_icons[i].SetActive(true);
			else if (direction_icons[i].activeSelf)
				HUDManager.Singleton.DismissGameObject(direction_icons[i], bImmediate);
		}
	}
}
