/*
 * Holds the background, main and foreground cameras and gives all three the same field of view. A
 * lazily found static instance records the main camera's starting field of view on first access
 * and again in OnEnable.
 */
using UnityEngine;

public class CameraSet : MonoBehaviour
{
    public float originalFOV { get; private set; }

    public Camera backgroundCamera;
    public Camera mainCamera;
    public Camera foregroundCamera;

    private static CameraSet _instance;

    public static CameraSet instance
    {
        get
        {
            // If no CameraSet exists, null is returned and the search runs again on the next
            // access.
            if (_instance == null)
            {
                _instance = FindObjectOfType<CameraSet>();
                if (_instance)
                    _instance.init();
            }
            return _instance;
        }
    }

    private void init()
    {
        originalFOV = mainCamera.fieldOfView;
    }

    private void OnEnable()
    {
        init();
    }

    public void setFOV(float fov)
    {
        foregroundCamera.fieldOfView = fov;
        mainCamera.fieldOfView = fov;
        backgroundCamera.fieldOfView = fov;
    }
}
