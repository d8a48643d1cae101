/*
 * Keeps a second tk2d text mesh matched to a source text mesh so it can be drawn as an offset,
 * recoloured drop shadow, in edit mode as well as play mode. OnEnable finds the source on the same
 * object if none is set and forces a first copy. TryUpdateShadowTextMesh, called from elsewhere,
 * copies again only when text or font size differ or a force flag is set. LateUpdate copies
 * whenever the source reports a size change. All three paths run UpdateShadow, which copies font,
 * layout and sorting settings and places the shadow at the source position plus shadowOffset.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MakeDropShadow : MonoBehaviour {
    public tk2dTextMesh sourceTextMesh;
    public GameObject shadowGameObject;
    public tk2dTextMesh shadowTextMesh;
    /// <summary>
    /// Default shadow tint; only its RGB is used, because the alpha is taken from the source on
    /// every copy.
    /// </summary>
    public Color shadowColor = new Color(52f / 255f, 43f / 255f, 46f / 255f);
    /// <summary>
    /// World-space offset added to the source position; the default puts the shadow one unit right
    /// and one unit down.
    /// </summary>
    public Vector3 shadowOffset = new Vector3(1f, -1f, 0f);
    /// <summary>
    /// One-shot request: the next TryUpdateShadowTextMesh call copies regardless of differences and
    /// then clears this flag.
    /// </summary>
    public bool forceUpdate = false;

    void LateUpdate() {
        // Clearing the source's flag after the copy means each size change produces exactly one
        // shadow update here.
        if (sourceTextMesh && sourceTextMesh.justChangedTextSize) {
            UpdateShadow();
            sourceTextMesh.justChangedTextSize = false;
        }
    }

    protected void OnEnable() {
        if (sourceTextMesh == null) {
            sourceTextMesh = this.gameObject.GetComponent<tk2dTextMesh>();
        }
        // Forced so that a freshly enabled shadow is synced even when text and size already match.
        TryUpdateShadowTextMesh(true);
    }

    public void TryUpdateShadowTextMesh(bool bForce = false) {
        if (sourceTextMesh && shadowTextMesh) {
            // Only text and fontSize are compared, so changes to any other copied setting reach
            // the shadow only through forceUpdate or bForce.
            if (forceUpdate || bForce ||
                sourceTextMesh.text != shadowTextMesh.text ||
                sourceTextMesh.fontSize != shadowTextMesh.fontSize) {
                forceUpdate = false;
                UpdateShadow();
            }
        }
    }

    private void UpdateShadow() {
        shadowTextMesh.font = sourceTextMesh.font;
        // The shadow keeps its own RGB but takes the source's alpha, so fading the source fades
        // the shadow with it.
        shadowTextMesh.color = new Color(shadowColor.r, shadowColor.g, shadowColor.b, sourceTextMesh.color.a);
        shadowTextMesh.maxChars = sourceTextMesh.maxChars;
        shadowTextMesh.maxNumLines = sourceTextMesh.maxNumLines;
        shadowTextMesh.anchor = sourceTextMesh.anchor;
        shadowTextMesh.capsStyle = sourceTextMesh.capsStyle;
        shadowTextMesh.kerning = sourceTextMesh.kerning;
        shadowTextMesh.Spacing = sourceTextMesh.Spacing;
        shadowTextMesh.LineSpacing = sourceTextMesh.LineSpacing;
        shadowTextMesh.desiredFontSize = sourceTextMesh.desiredFontSize;
        shadowTextMesh.fontSize = sourceTextMesh.fontSize;
        shadowTextMesh.scale = sourceTextMesh.scale;
        shadowTextMesh.formatting = sourceTextMesh.formatting;
        shadowTextMesh.wordWrapWidth = sourceTextMesh.wordWrapWidth;
        // The shadow never fits itself to size; it takes the source's fontSize directly. When the
        // source fits, the shadow's wrap width is widened by 10000, so the copied size sets its
        // layout rather than its own wrapping.
        if (sourceTextMesh.sizeToFit) {
            shadowTextMesh.wordWrapWidth += 10000;
        }
        shadowTextMesh.sizeToFit = false;
        shadowTextMesh.inlineStyling = sourceTextMesh.inlineStyling;
        // The renderer sorting values are copied first. Then SortingOrder on the text mesh is set
        // one below the source, so a source at 5 gives a shadow at 4, drawn behind.
        shadowTextMesh.GetComponent<Renderer>().sortingOrder = sourceTextMesh.GetComponent<Renderer>().sortingOrder;
        shadowTextMesh.GetComponent<Renderer>().sortingLayerID = sourceTextMesh.GetComponent<Renderer>().sortingLayerID;
        shadowTextMesh.GetComponent<Renderer>().sortingLayerName = sourceTextMesh.GetComponent<Renderer>().sortingLayerName;
        shadowTextMesh.SortingOrder = sourceTextMesh.SortingOrder - 1;
        // The position is set in world space, so the offset holds however the two objects are
        // parented.
        shadowTextMesh.transform.position = sourceTextMesh.transform.position + shadowOffset;
        shadowTextMesh.textKey = sourceTextMesh.textKey;
        shadowTextMesh.text = sourceTextMesh.text;
    }
}
