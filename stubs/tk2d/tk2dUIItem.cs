// Stand-in for 2D Toolkit (tk2d): tk2dUIItem and tk2dUIBaseItemControl; the host presses an item with SimulateClick (stand-in only).
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
    // Receives the messages below, with this item as their argument.
    public GameObject sendMessageTarget;
    public string SendMessageOnDownMethodName = "";
    public string SendMessageOnUpMethodName = "";
    public string SendMessageOnClickMethodName = "";

    public event Action OnDown;
    public event Action OnUp;

    // Stand-in only: a touch that goes down and comes up on the item, in the toolkit's order: down, up, click.
    public void SimulateClick()
    {
        if (OnDown != null)
            OnDown();
        SendToTarget(SendMessageOnDownMethodName);
        if (OnUp != null)
            OnUp();
        SendToTarget(SendMessageOnUpMethodName);
        SendToTarget(SendMessageOnClickMethodName);
    }

    void SendToTarget(string methodName)
    {
        if (sendMessageTarget != null && !string.IsNullOrEmpty(methodName))
            sendMessageTarget.transform.SendMessage(methodName, this, SendMessageOptions.DontRequireReceiver);
    }
}

public class tk2dUIBaseItemControl : MonoBehaviour
{
    public tk2dUIItem uiItem;
}
