/*
 * Each LateUpdate copies the camera's rotation, using Camera.main when none is assigned, then
 * applies the rotation offset on top.
 */
using UnityEngine;

public class FaceToCamera : MonoBehaviour 
{
    public Camera camera;
    public Vector3 rotation;

    private void LateUpdate()
    {
        Camera cachedCamera = camera;
        if (cachedCamera == null)
        {
            cachedCamera = Camera.main;
        }

        transform.rotation = cachedCamera.transform.rotation * Quaternion.Euler(rotation);
    }
}
