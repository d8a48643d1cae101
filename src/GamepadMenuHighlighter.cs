using UnityEngine;

/// <summary>
/// Highlights one of the menu's buttons (the tk2dUIItems under items_root) for the gamepad: the highlight sits on
/// the first one when the menu opens, the stick moves it, and the click spoofer clicks the highlighted one.
/// </summary>
public class GamepadMenuHighlighter : GamepadHighlighter
{
	private GameObject m_CurrentItem;

	protected override void OnEnable()
	{
		tk2dUIItem[] ui_items = items_root.GetComponentsInChildren<tk2dUIItem>(also_get_inactive_ui_items);
		items = new GameObject[ui_items.Length];
		for (int i = 0; i < ui_items.Length; i++)
		{
			items[i] = ui_items[i].gameObject;
		}
		SelectItem(items[0]);
	}

	protected override GameObject GetCurrentHighlightedItem()
	{
		return m_CurrentItem;
	}

	// The highlight (this object) moves onto the item.
	protected override void SelectItem(GameObject next_item)
	{
		m_CurrentItem = next_item;
		transform.position = next_item.transform.position;
		UpdateClickSpooferUIItem();
	}

	protected override void UpdateClickSpooferUIItem()
	{
		clickSpoofer.uiItem = m_CurrentItem.GetComponent<tk2dUIItem>();
	}
}
