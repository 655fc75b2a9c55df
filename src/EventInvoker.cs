/*
 * Relays a parameterless Invoke call to an Inspector-configured UnityEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class EventInvoker : MonoBehaviour
{
    public UnityEvent Event = new UnityEvent();

    public void Invoke()
    {
        Event.Invoke();
    }
}
