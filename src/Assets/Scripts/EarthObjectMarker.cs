/*
 * Each LateUpdate pins the marker to target, up pointing out from the origin, facing derived from
 * the main camera's right axis, offset by relativeOffset in that frame.
 */
using UnityEngine;

public class EarthObjectMarker : MonoBehaviour {

    public Transform target;
    public Vector3 relativeOffset;

    private void LateUpdate()
    {
        if (target)
        {
            transform.rotation = Quaternion.LookRotation(Quaternion.AngleAxis(90, Camera.main.transform.right) * -target.position.normalized, target.position.normalized);
            transform.position = target.position + (transform.rotation * relativeOffset);
        }
    }
}
