/*
 * Abstract MonoBehaviour whose subclasses call OnReceivedNewMessages to notify subscribers; this
 * base never reads or writes pendingMessages.
 */
using UnityEngine;

public abstract class BaseMessageReceiverManager : MonoBehaviour
{
    public int pendingMessages;

    public event BaseMessageReceiverManager.ReceivedNewMessagesHandler ReceivedNewMessagesEvent;

    public virtual void Init()
    {
    }

    protected void OnReceivedNewMessages()
    {
        // Invoking an event with no subscribers throws, so the call is skipped then.
        if (this.ReceivedNewMessagesEvent != null)
        {
            this.ReceivedNewMessagesEvent();
        }
    }

    public delegate void ReceivedNewMessagesHandler();
}
