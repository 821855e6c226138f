/*
 * Forwards each collision start to the serialized events, so handlers can be wired in the
 * Inspector.
 */
using UnityEngine;
using UnityEngine.Events;

public class RigidbodyHitEnter : MonoBehaviour
{
    [System.Serializable]
    public class HitEnterEvent : UnityEvent<Collision> { }

    public HitEnterEvent events;

    private void OnCollisionEnter(Collision collision)
    {
        events.Invoke(collision);
    }
}
