// Stand-in for 2D Toolkit's tk2dUIHoverItem (outside code): whether the pointer is over its item. Nothing tracks
// the pointer here: the player or a test sets IsOver, which sends the toggle-hover message with the item to
// sendMessageTarget, as a change of hover does in the real one.
using System;
using UnityEngine;

public class tk2dUIHoverItem : tk2dUIBaseItemControl
{
    public GameObject sendMessageTarget;
    public string SendMessageOnToggleHoverMethodName = "";

    [NonSerialized] bool m_IsOver;

    public bool IsOver
    {
        get { return m_IsOver; }
        set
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
}
