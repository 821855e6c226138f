/*
 * Each frame, sets the shared sky material's _Pointer to the angle between world up and the
 * camera-rotated axis, scaled to 0–1.
 */
using UnityEngine;

public class SkyPaint : MonoBehaviour {
    public Vector3 rotation;

    private void LateUpdate() {
        Vector3 cameraAxis = Camera.main.transform.rotation * Quaternion.Euler(rotation) * Vector3.up;
        GetComponent<Renderer>().sharedMaterial.SetFloat("_Pointer", Vector3.Angle(Vector3.up, cameraAxis) / 180f);
    }
}
