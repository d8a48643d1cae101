// Stand-in for 2D Toolkit's tk2dFontData (outside code): a font asset, its name and the collection holding its
// glyphs (no glyph data).
using UnityEngine;

public class tk2dFontData : MonoBehaviour
{
    public tk2dSpriteCollectionData spriteCollection;
}
