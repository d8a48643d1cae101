/*
 * Menu button that reacts to clicks from its tk2d UI item. It passes GameActionData to every
 * GameAction under a target, inactive ones included, and toggles that target. It sends Dismiss to
 * an active dismiss target and broadcasts an optional named message.
 */
using UnityEngine;

[AddComponentMenu("UI Scripts/Menu Button")]
public class MenuButton : tk2dUIBaseItemControl {

	public GameObject activation_target;
	public GameActionData activation_data;
	public GameObject dismiss_target;
	
	public GameObject message_target;
	public string message_id = string.Empty;

	// Use this for initialization
	public override void OnEnable () {
		base.OnEnable();
		if (uiItem) {
			// The handler is added on enable and removed on disable, so a disabled button ignores
			// clicks and re-enabling does not add a second handler.
			uiItem.OnClick += OnButtonClicked;
		}
	}

	void OnDisable() {
		if (uiItem) {
			uiItem.OnClick -= OnButtonClicked;
		}
	}

	private void OnButtonClicked() {
		if (activation_target != null) {
			GameAction[] items = activation_target.GetComponentsInChildren<GameAction>(true);
			foreach (GameAction ga in items) {
				ga.SetActionData(activation_data);
			}

			// The data is set before the toggle, so actions on a target that is being shown
			// already hold it.
			if (activation_target.activeSelf) {
				activation_target.SetActive(false);
			}
			else {
				activation_target.SetActive(true);
			}
		}

		if (dismiss_target != null) {
			if (dismiss_target.activeSelf) {
				dismiss_target.BroadcastMessage("Dismiss");
			}
		}

		if (message_target != null && message_id.Length > 0) {
			message_target.BroadcastMessage(message_id);
		}
	}

	/// <summary>
	/// Runs the same click handling with no input event.
	/// </summary>
	public void SpoofButtonClick() {
		OnButtonClicked();
	}
}
