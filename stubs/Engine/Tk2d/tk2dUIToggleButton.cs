// Stand-in for 2D Toolkit's tk2dUIToggleButton (outside code): an on/off button; a click of its uiItem flips it
// (in a toggle group, a click only turns it on). A change raises OnToggle and sends the toggle message to
// sendMessageTarget.
using System;
using UnityEngine;

public class tk2dUIToggleButton : tk2dUIBaseItemControl
{
    public GameObject sendMessageTarget;
    public string SendMessageOnToggleMethodName = "";
    public bool isInToggleGroup;

    [field: NonSerialized] public event Action<tk2dUIToggleButton> OnToggle;

    bool m_IsOn;

    public bool IsOn
    {
        get { return m_IsOn; }
        set
        {
            if (m_IsOn == value)
            {
                return;
            }
            m_IsOn = value;
            OnToggle?.Invoke(this);
            if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnToggleMethodName))
            {
                sendMessageTarget.SendMessage(SendMessageOnToggleMethodName, this, SendMessageOptions.RequireReceiver);
            }
        }
    }

    public override void OnEnable()
    {
        base.OnEnable();
        if (uiItem)
        {
            uiItem.OnClick += ButtonClick;
        }
    }

    void OnDisable()
    {
        if (uiItem)
        {
            uiItem.OnClick -= ButtonClick;
        }
    }

    void ButtonClick()
    {
        if (!isInToggleGroup || !m_IsOn)
        {
            IsOn = !m_IsOn;
        }
    }
}
