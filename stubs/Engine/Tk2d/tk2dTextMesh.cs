// Stand-in for 2D Toolkit's tk2dTextMesh (outside code), with the additions of the game's own copy of tk2d
// (textKey, capsStyle, maxNumLines, desiredFontSize, fontSize, sizeToFit, justChangedTextSize, UpdateDropShadow).
// A data holder: no glyph mesh is built. Setting textKey shows the key's localised string; FormattedText is the text
// as drawn, in capitals with CapsStyle.AllUpperCase. TextChanged tells the player what the screen shows: a new text
// or caps style of a mesh on screen, and the text of a mesh that comes on screen.
using System;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
public class tk2dTextMesh : MonoBehaviour
{
    // Raised when a text mesh that is on screen (active and enabled, not in a prefab asset) gets a new text, and when
    // a text mesh with a text comes on screen.
    public static event Action<tk2dTextMesh> TextChanged;

    // Turns a textKey into the string shown; set by whoever provides the game's localisation. Unset, the key
    // itself is shown.
    public static Func<string, string> Localize;

    public tk2dFontData font;
    public Color color = Color.white;
    public int maxChars = 16;
    public int maxNumLines;
    public TextAnchor anchor = TextAnchor.LowerLeft;
    public bool kerning;
    public float Spacing;
    public float LineSpacing;
    public float desiredFontSize;
    public Vector3 scale = Vector3.one;
    public bool formatting;
    public int wordWrapWidth;
    public bool sizeToFit;
    public bool inlineStyling;

    // Raised when fontSize changes; the game's MakeDropShadow clears it once it has copied the new size.
    public bool justChangedTextSize;

    string m_Text = "";
    string m_TextKey = "";
    CapsStyle m_CapsStyle;
    float m_FontSize;
    int m_SortingOrder;

    public string text
    {
        get { return m_Text; }
        set { SetText(value); }
    }

    public string FormattedText
    {
        get { return m_CapsStyle == CapsStyle.AllUpperCase ? m_Text.ToUpperInvariant() : m_Text; }
    }

    public CapsStyle capsStyle
    {
        get { return m_CapsStyle; }
        set
        {
            if (m_CapsStyle == value)
            {
                return;
            }
            m_CapsStyle = value;
            if (m_EnableCalled && m_Text.Length > 0)
            {
                TextChanged?.Invoke(this);
            }
        }
    }

    public string textKey
    {
        get { return m_TextKey; }
        set
        {
            m_TextKey = value ?? "";
            ShowTextKey();
        }
    }

    public float fontSize
    {
        get { return m_FontSize; }
        set
        {
            if (m_FontSize != value)
            {
                m_FontSize = value;
                justChangedTextSize = true;
            }
        }
    }

    public int SortingOrder
    {
        get
        {
            Renderer r = GetComponent<Renderer>();
            return r != null ? r.sortingOrder : m_SortingOrder;
        }
        set
        {
            m_SortingOrder = value;
            Renderer r = GetComponent<Renderer>();
            if (r != null)
            {
                r.sortingOrder = value;
            }
        }
    }

    void Awake()
    {
        // A key set before the localisation was ready is looked up again.
        ShowTextKey();
    }

    void OnEnable()
    {
        if (m_Text.Length > 0)
        {
            TextChanged?.Invoke(this);
        }
    }

    // Nothing to rebuild: the stand-in draws no mesh.
    public void Commit()
    {
    }

    // Has the drop shadow on this object (the game's MakeDropShadow) copy the new text.
    public void UpdateDropShadow()
    {
        SendMessage("TryUpdateShadowTextMesh", SendMessageOptions.DontRequireReceiver);
    }

    void ShowTextKey()
    {
        if (m_TextKey.Length > 0)
        {
            SetText(Localize != null ? Localize(m_TextKey) : m_TextKey);
        }
    }

    void SetText(string value)
    {
        value = value ?? "";
        if (value == m_Text)
        {
            return;
        }
        m_Text = value;
        if (m_EnableCalled)
        {
            TextChanged?.Invoke(this);
        }
    }
}
