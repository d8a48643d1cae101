// Stand-in for 2D Toolkit's tk2dUIItem (outside code): a UI button. A press raises OnDown, a release OnRelease,
// a click OnClick (each also with the item, and as a message with the item to sendMessageTarget), as the real one
// does when touched. Nothing hit-tests touches here: SimulateClick performs a whole click.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
    public GameObject sendMessageTarget;
    public string SendMessageOnDownMethodName = "";
    public string SendMessageOnReleaseMethodName = "";
    public string SendMessageOnClickMethodName = "";

    [field: NonSerialized] public event Action OnDown;
    [field: NonSerialized] public event Action OnRelease;
    [field: NonSerialized] public event Action OnClick;
    [field: NonSerialized] public event Action<tk2dUIItem> OnDownUIItem;
    [field: NonSerialized] public event Action<tk2dUIItem> OnReleaseUIItem;
    [field: NonSerialized] public event Action<tk2dUIItem> OnClickUIItem;

    [NonSerialized] bool m_IsPressed;

    public bool IsPressed
    {
        get { return m_IsPressed; }
    }

    // Presses and releases the item: down, release and click in that order. False if the item is inactive or
    // disabled, as a touch cannot reach it then.
    public bool SimulateClick()
    {
        if (!isActiveAndEnabled)
        {
            return false;
        }
        m_IsPressed = true;
        OnDown?.Invoke();
        OnDownUIItem?.Invoke(this);
        Send(SendMessageOnDownMethodName);
        m_IsPressed = false;
        OnRelease?.Invoke();
        OnReleaseUIItem?.Invoke(this);
        Send(SendMessageOnReleaseMethodName);
        OnClick?.Invoke();
        OnClickUIItem?.Invoke(this);
        Send(SendMessageOnClickMethodName);
        return true;
    }

    void Send(string methodName)
    {
        if (sendMessageTarget != null && !string.IsNullOrEmpty(methodName))
        {
            sendMessageTarget.SendMessage(methodName, this, SendMessageOptions.RequireReceiver);
        }
    }
}
