/*
 * Raises inspector-assigned UnityEvents whenever any collider enters or leaves this object's
 * trigger, whichever collider it is.
 */
using UnityEngine;
using UnityEngine.Events;

public class AreaTriggerEvent : MonoBehaviour
{
    public UnityEvent onEnter;
    public UnityEvent onExit;

    private void OnTriggerEnter(Collider other)
    {
        onEnter?.Invoke();
    }

    private void OnTriggerExit(Collider other)
    {
        onExit?.Invoke();
    }
}
