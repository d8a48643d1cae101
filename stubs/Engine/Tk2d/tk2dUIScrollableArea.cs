// Stand-in for 2D Toolkit's tk2dUIScrollableArea (outside code): a scrolled list. Value (0 to 1) places
// contentContainer along the scroll axis by Value times the part of ContentLength beyond VisibleAreaLength
// (vertical content moves up, horizontal content left); setting Value raises OnScroll.
using System;
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
    public enum Axes
    {
        XAxis,
        YAxis
    }

    public Axes scrollAxes = Axes.YAxis;
    public GameObject contentContainer;

    [field: NonSerialized] public event Action<tk2dUIScrollableArea> OnScroll;

    float m_ContentLength;
    float m_VisibleAreaLength;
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

    public float VisibleAreaLength
    {
        get { return m_VisibleAreaLength; }
        set
        {
            m_VisibleAreaLength = value;
            PlaceContent();
        }
    }

    public float Value
    {
        get { return m_Value; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (v != m_Value)
            {
                m_Value = v;
                PlaceContent();
                OnScroll?.Invoke(this);
            }
        }
    }

    public void SetScrollPercentWithoutEvent(float percent)
    {
        m_Value = Mathf.Clamp01(percent);
        PlaceContent();
    }

    // The length along the scroll axis of the box around the active renderers in contentContainer.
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
        return scrollAxes == Axes.YAxis ? b.size.y : b.size.x;
    }

    void PlaceContent()
    {
        if (contentContainer == null)
        {
            return;
        }
        float offset = m_Value * Mathf.Max(0f, m_ContentLength - m_VisibleAreaLength);
        Vector3 p = contentContainer.transform.localPosition;
        if (scrollAxes == Axes.YAxis)
        {
            p.y = offset;
        }
        else
        {
            p.x = -offset;
        }
        contentContainer.transform.localPosition = p;
    }
}
