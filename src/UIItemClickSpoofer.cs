using UnityEngine;

/// <summary>
/// Clicks uiItem when the button button_alias is pressed on any device (gamepad or keyboard).
/// </summary>
public class UIItemClickSpoofer : MonoBehaviour
{
	public ButtonID button_alias;
	public tk2dUIItem uiItem;

	void Update()
	{
		if (SpiderInputManager.Singleton.UIInputBlocked)
			return;

		if (SpiderInputManager.Singleton.WasAnyDeviceButtonPressed(button_alias))
			uiItem.SimulateClick();
	}
}
