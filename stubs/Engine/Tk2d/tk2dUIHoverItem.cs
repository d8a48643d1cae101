// Stand-in for 2D Toolkit's tk2dUIHoverItem (outside code): whether the mouse is over its item. Each frame it looks
// at the mouse through the UI camera (tk2dCamera): it is over while the mouse is inside the item's collider, and a
// change sends the toggle-hover message with the item to sendMessageTarget.
using System;
using UnityEngine;

public class tk2dUIHoverItem : tk2dUIBaseItemControl
{
    public GameObject sendMessageTarget;
    public string SendMessageOnToggleHoverMethodName = "";

    [NonSerialized] bool m_IsOver;
    [NonSerialized] tk2dCamera m_UICamera;

    public bool IsOver
    {
        get { return m_IsOver; }
        private set
        {
            if (m_IsOver == value)
            {
                return;
            }
            m_IsOver = value;
            if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnToggleHoverMethodName))
            {
                sendMessageTarget.SendMessage(SendMessageOnToggleHoverMethodName, this, SendMessageOptions.RequireReceiver);
            }
        }
    }

    void Update()
    {
        if (m_UICamera == null)
        {
            m_UICamera = FindObjectOfType<tk2dCamera>();
        }
        Collider area = GetComponent<Collider>();
        if (area != null && m_UICamera != null)
        {
            Vector2 mouse = m_UICamera.ScreenToCameraSpace(Input.mousePosition);
            IsOver = area.bounds.Contains(new Vector3(mouse.x, mouse.y, area.bounds.center.z));
        }
    }
}
