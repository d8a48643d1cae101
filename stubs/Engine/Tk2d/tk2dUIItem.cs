// Stand-in for 2D Toolkit's tk2dUIItem (outside code): a UI button. A click raises OnClick and sends the click
// message with the item to sendMessageTarget, as the real one does when touched. Nothing hit-tests touches here:
// SimulateClick performs a whole click.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
    public GameObject sendMessageTarget;
    public string SendMessageOnClickMethodName = "";

    [field: NonSerialized] public event Action OnClick;

    // Presses and releases the item, which clicks it. False if the item is inactive or disabled, as a touch cannot
    // reach it then.
    public bool SimulateClick()
    {
        if (!isActiveAndEnabled)
        {
            return false;
        }
        OnClick?.Invoke();
        if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnClickMethodName))
        {
            sendMessageTarget.SendMessage(SendMessageOnClickMethodName, this, SendMessageOptions.RequireReceiver);
        }
        return true;
    }
}
