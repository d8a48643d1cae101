using UnityEngine;

/// <summary>
/// The gamepad button glyphs that UI prompts show: one sprite of glyphCollection per ButtonID.
/// </summary>
public class GamepadUIButtonLibrary : MonoBehaviour
{
	[System.Serializable]
	public class ButtonGlyph
	{
		public ButtonID button;
		public string sprite_name;
	}

	public tk2dSpriteCollectionData glyphCollection;
	public ButtonGlyph[] glyphs;

	// -1 if the button has no glyph
	public int GetSpriteIdForButton(ButtonID button)
	{
		foreach (ButtonGlyph glyph in glyphs)
		{
			if (glyph.button == button)
				return glyphCollection.GetSpriteIdByName(glyph.sprite_name, -1);
		}
		return -1;
	}
}
