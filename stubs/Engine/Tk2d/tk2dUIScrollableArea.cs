// Stand-in for 2D Toolkit's tk2dUIScrollableArea (outside code): a vertically scrolled list. The scroll value
// (0 to 1) moves contentContainer up by the value times ContentLength.
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
    public GameObject contentContainer;

    float m_ContentLength;
    float m_Value;

    public float ContentLength
    {
        get { return m_ContentLength; }
        set
        {
            m_ContentLength = value;
            PlaceContent();
        }
    }

    public void SetScrollPercentWithoutEvent(float percent)
    {
        m_Value = Mathf.Clamp01(percent);
        PlaceContent();
    }

    // The height of the box around the active renderers in contentContainer.
    public float MeasureContentLength()
    {
        if (contentContainer == null)
        {
            return 0f;
        }
        Renderer[] renderers = contentContainer.GetComponentsInChildren<Renderer>();
        if (renderers.Length == 0)
        {
            return 0f;
        }
        Bounds b = renderers[0].bounds;
        foreach (Renderer r in renderers)
        {
            b.Encapsulate(r.bounds);
        }
        return b.size.y;
    }

    void PlaceContent()
    {
        if (contentContainer == null)
        {
            return;
        }
        Vector3 p = contentContainer.transform.localPosition;
        p.y = m_Value * Mathf.Max(0f, m_ContentLength);
        contentContainer.transform.localPosition = p;
    }
}
