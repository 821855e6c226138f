using UnityEngine;

// Spins its transform around its own axes, in degrees per second.
public class SimpleRotate : MonoBehaviour
{
    public Vector3 speed = new Vector3(0, 180, 0);

    void Update()
    {
        // Multiplying on the right applies the spin in local space.
        transform.localRotation = transform.localRotation * Quaternion.Euler(speed * Time.deltaTime);
    }
}
