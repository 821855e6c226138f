/*
 * Exposes a serializable string UnityEvent that trigger raises with the given message, so
 * Inspector-assigned listeners receive it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class AnimationMessager : MonoBehaviour
{
    [Serializable]
    public class MessageEvent : UnityEvent<string> { };
    public MessageEvent onTriggered;
    public void trigger(string message)
    {
        onTriggered.Invoke(message);
    }
}
