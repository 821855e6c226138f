/*
 * Also in edit mode, Awake moves the object to the planet surface along its direction from the
 * origin and, if enabled, points its up outward, then applies surfaceRotation.
 */
using UnityEngine;

[ExecuteInEditMode]
public class EarthDecoration : MonoBehaviour {

    public bool surfaceRotationOn;
    public Vector3 surfaceRotation;

    private void Awake()
    {
        setTransform();
    }

    void setTransform()
    {
        transform.position = transform.position.normalized * GameController.instance.planet.radius;

        if (surfaceRotationOn)
        {
            Quaternion rotation = Quaternion.FromToRotation(Vector3.up, transform.position);
            transform.rotation = rotation * Quaternion.Euler(surfaceRotation);
        }
    }
}
