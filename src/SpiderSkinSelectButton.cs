using UnityEngine;

/// <summary>
/// A button of the skin selector: its click gives the player's spider the next skin, or the previous one, of those it
/// may wear.
/// </summary>
public class SpiderSkinSelectButton : tk2dUIBaseItemControl
{
	public int player_number = 1;
	public bool select_next = true;
	public bool unlocked_skins_only = true;

	public override void OnEnable()
	{
		base.OnEnable();
		if (uiItem)
		{
			uiItem.OnClick += OnButtonClicked;
		}
	}

	void OnDisable()
	{
		if (uiItem)
		{
			uiItem.OnClick -= OnButtonClicked;
		}
	}

	void OnButtonClicked()
	{
		Spider spider = player_number == 1 ? MultiPlayerManager.Singleton.Player1.spider : MultiPlayerManager.Singleton.Player2.spider;
		if (select_next)
		{
			spider.SwitchSkin_Next(unlocked_skins_only);
		}
		else
		{
			spider.SwitchSkin_Prev(unlocked_skins_only);
		}
	}
}
